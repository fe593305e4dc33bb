/*
 * Wraps one API speaker note as a list row. The constructor copies the note's id, speaker name,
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
    public class SpeakerNotesSummaryViewModel : BaseViewModel
    {
        public int SpeakerNoteId { get; set; }
        public string SpeakerName { get; set; }
        public DateTime? AddedOn { get; set; }
        public string Notes { get; set; }

        public SpeakerNotesSummaryViewModel()
        {
        }
        public Command ItemTappedCommand { get; set; }
        public SpeakerNotesSummaryViewModel(SpeakerNote speakerNote)
        {
            try
            {
                // A null note leaves every property at its default and ItemTappedCommand null, so
                // the row has no tap command.
                if (speakerNote == null) { return; }

                SpeakerNoteId = speakerNote.SpeakerNoteId;
                SpeakerName = speakerNote.SpeakerName;
                AddedOn = speakerNote.AddedOn;
                Notes = speakerNote.Notes;

                // The lambda reads SpeakerNoteId when the tap runs, not when it is created.
                ItemTappedCommand = new Command(() =>
                {
                    NavigationService.GoToUpdateSpeakerNote(SpeakerNoteId);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
