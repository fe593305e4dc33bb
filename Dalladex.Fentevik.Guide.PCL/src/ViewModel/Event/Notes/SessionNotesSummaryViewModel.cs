/*
 * Wraps one API session note as a list row. The constructor copies the note's id, session name,
 * date and text, then attaches a tap command that opens that note's update page.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class SessionNotesSummaryViewModel : BaseViewModel
    {
        public int SessionNoteId { get; set; }
        public string SessionName { get; set; }
        public DateTime? AddedOn { get; set; }
        public string Notes { get; set; }

        public SessionNotesSummaryViewModel()
        {
        }
        public Command ItemTappedCommand { get; set; }
        public SessionNotesSummaryViewModel(SessionNote sessionNote)
        {
            try
            {
                // A null note leaves every property at its default and ItemTappedCommand null, so
                // the row has no tap command.
                if (sessionNote == null) { return; }

                SessionNoteId = sessionNote.SessionNoteId;
                SessionName = sessionNote.SessionName;
                AddedOn = sessionNote.AddedOn;
                Notes = sessionNote.Notes;

                // The lambda reads SessionNoteId when the tap runs, not when it is created.
                ItemTappedCommand = new Command(() =>
                {
                    NavigationService.GoToUpdateSessionNote(SessionNoteId);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
