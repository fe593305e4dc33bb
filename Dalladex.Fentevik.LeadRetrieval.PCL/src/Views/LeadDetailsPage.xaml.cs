/*
 * Shows one lead's details through a LeadDetailsViewModel and adds a pair of labels for each
 * custom registration field after the markup-defined content of LeadDetailsStack. Deleting first
 * asks for confirmation in an alert and then calls DeleteLead, and the save button calls SaveData.
 * The parameterless constructor only loads the markup, so it leaves the view model unset and adds
 * no fields.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public partial class LeadDetailsPage : BaseContentPage
    {
        private readonly LeadDetailsViewModel _viewModel;

        public LeadDetailsPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public LeadDetailsPage(LeadDetailsModel leadDetails)
        {
            try
            {
                InitializeComponent();

                _viewModel = new LeadDetailsViewModel(leadDetails);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
                // This call must come after _viewModel is assigned, because
                // AddCustomRegistrationFormFields reads the lead details from it.
                AddCustomRegistrationFormFields();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Raised by OnClearFilterText with the caller's sender and arguments; if no handler is
        /// attached, nothing is raised.
        /// </summary>
        public event EventHandler ClearFilterText;

        public void OnClearFilterText(object sender, EventArgs e)
        {
            try
            {
                ClearFilterText?.Invoke(sender, e);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void AddCustomRegistrationFormFields()
        {
            try
            {
                // Returns without adding labels when the view model, its lead details or the field
                // collection is null; an empty collection adds nothing either.
                if (_viewModel?.LeadDetails?.RegistrationFields == null)
                {
                    return;
                }

                var leadDetails = _viewModel.LeadDetails;
                var color = (Color)Application.Current.Resources["TextColor"];
                // Each field adds two labels in order: its key at size 14, then its value at size
                // 18 with a 10-unit bottom margin. The stack therefore alternates name and value,
                // and a null or empty value shows as a dash.
                foreach (var field in leadDetails.RegistrationFields)
                {
                    var nameLabel = new Label
                    {
                        Text = field.Key,
                        TextColor = color,
                        FontSize = 14
                    };
                    var valueLabel = new Label
                    {
                        Text = string.IsNullOrEmpty(field.Value) ? "-" : field.Value,
                        Margin = new Thickness(0, 0, 0, 10),
                        TextColor = color,
                        FontSize = 18
                    };
                    LeadDetailsStack.Children.Add(nameLabel);
                    LeadDetailsStack.Children.Add(valueLabel);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private async void OnDeleteLinkTapped(object sender, EventArgs e)
        {
            try
            {
                // DisplayAlert returns true only when the Delete button is chosen; Cancel returns
                // false and nothing is deleted.
                var isDeleteConfirmed = await DisplayAlert(strings.DeleteLeadTitle, strings.DeleteLeadMessage, strings.Delete, strings.Cancel);
                if (!isDeleteConfirmed)
                {
                    return;
                }

                _viewModel.DeleteLead();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void SaveButton_OnClicked(object sender, EventArgs e)
        {
            _viewModel.SaveData();
        }
    }
}
