using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications
{
    /// <summary>
    /// One registration option in the send-notification popup; IsSelected drives the include
    /// button's colours, so it notifies.
    /// </summary>
    public class RegistrationOptionViewModel : BaseViewModel
    {
        private bool _isSelected;

        public int RegistrationOptionId { get; set; }
        public string Title { get; set; }
        public string RegistrationOptionGroupTitle { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public RegistrationOptionViewModel()
        {
        }

        /// <summary>
        /// A null model leaves every field at its default.
        /// </summary>
        public RegistrationOptionViewModel(RegistrationOptionModel registrationOption)
        {
            try
            {
                if (registrationOption == null) return;

                RegistrationOptionId = registrationOption.RegistrationOptionId;
                Title = registrationOption.Title;
                RegistrationOptionGroupTitle = registrationOption.RegistrationOptionGroupTitle;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
