/*
 * A selectable poll question type for display: a question type paired with its display name, where
 * only the selection flag goes through the base view model's SetProperty.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.Models
{
    public class PollQuestionTypeModel : BaseViewModel
    {
        public QuestionType QuestionType { get; set; }
        public string DisplayName { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value, "IsSelected");
        }
    }
}
