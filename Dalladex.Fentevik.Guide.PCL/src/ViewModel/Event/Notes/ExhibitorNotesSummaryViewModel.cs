/*
 * Row item for one exhibitor note. It copies the note's id, exhibitor name, date and text from the
 * API model and gives the row a tap command that opens that note for updating.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes
{
    public class ExhibitorNotesSummaryViewModel : BaseViewModel
    {
        public int ExhibitorNoteId { get; set; }
        public string ExhibitorName { get; set; }
        public DateTime? AddedOn { get; set; }
        public string Notes { get; set; }
        public Command ItemTappedCommand { get; set; }

        public ExhibitorNotesSummaryViewModel()
        {
            
        }
        /// <summary>
        /// A null note returns early and leaves every property at its default, including a null
        /// ItemTappedCommand.
        /// </summary>
        public ExhibitorNotesSummaryViewModel(ExhibitorNote exhibitorNote)
        {
            try
            {
                if (exhibitorNote == null)
                {
                    return;
                }
                ExhibitorNoteId = exhibitorNote.ExhibitorNoteId;
                ExhibitorName = exhibitorNote.ExhibitorName;
                AddedOn = exhibitorNote.AddedOn;
                Notes = exhibitorNote.Notes;

                // The lambda reads ExhibitorNoteId when the row is tapped, not when it is built,
                // so a later change to the property changes which note opens.
                ItemTappedCommand = new Command(() =>
                {
                    NavigationService.GoToUpdateExhibitorNote(ExhibitorNoteId);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
