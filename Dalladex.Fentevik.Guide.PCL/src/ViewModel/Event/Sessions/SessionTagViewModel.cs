/*
 * Holds a tag's name and colours for display, with a selection flag that raises change
 * notifications so the filter popup can mark one tag.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// One tag in the agenda's filter popup; IsSelected marks the tag the agenda is filtered by.
    /// </summary>
    public class SessionTagViewModel : BaseViewModel
    {
        private bool _isSelected;

        public string Name { get; set; }

        public string BackgroundColor { get; set; }

        public string TextColor { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public SessionTagViewModel()
        { }

        /// <summary>
        /// A null tag leaves Name and both colours null, and the tag starts unselected.
        /// </summary>
        public SessionTagViewModel(SessionTagModel tag)
        {
            try
            {
                if (tag == null)
                    return;

                Name = tag.TagName;
                BackgroundColor = tag.BackgroundColor;
                TextColor = tag.TextColor;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
