using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.Models
{
    /// <summary>
    /// One answer row of a poll: its text, whether it is chosen (with the matching check or radio
    /// image) and, for the "other" row, the free text typed. Index is the row's position in the
    /// poll's option list.
    /// </summary>
    public class PollOptionModel : BaseViewModel
    {
        private bool _isSelected;
        private string _selectionImageName;
        private string _listItemText;
        private string _listItemDescription;
        private string _otherValue;

        public int Index { get; set; }

        public bool IsMultiSelect { get; set; }

        public bool IsOtherOption { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string SelectionImageName
        {
            get => _selectionImageName;
            set => SetProperty(ref _selectionImageName, value);
        }

        public string ListItemText
        {
            get => _listItemText;
            set => SetProperty(ref _listItemText, value);
        }

        public string ListItemDescription
        {
            get => _listItemDescription;
            set => SetProperty(ref _listItemDescription, value);
        }

        public string OtherValue
        {
            get => _otherValue;
            set => SetProperty(ref _otherValue, value);
        }
    }
}
