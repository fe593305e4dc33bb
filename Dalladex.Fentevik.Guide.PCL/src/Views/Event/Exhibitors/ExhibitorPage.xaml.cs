/*
 * Shows one exhibitor, picked by its event exhibitor id, and reloads the view model's data each
 * time the page appears. The title uses the event's custom exhibitors name when set, else the
 * localized default. The message and meeting buttons pass the exhibitor's email from the view
 * model to navigation. Download, share and view act on the tapped document, and each first refuses
 * a document marked not available to unregistered users with an alert. A busy state is raised
 * while work runs, then cleared.
 */
using System;
using System.Drawing;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Exhibitors
{
    public partial class ExhibitorPage : BaseContentPage
    {
        private readonly ExhibitorViewModel _viewModel;

        public ExhibitorPage(int eventExhibitorId)
        {
            try
            {
                InitializeComponent();
                // If anything before this assignment throws, the catch below leaves _viewModel
                // null, which the handlers further down must allow for.
                _viewModel = new ExhibitorViewModel(eventExhibitorId);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                // A null EventInfo yields null here, which falls back to the default title below.
                var customText = Helpers.SelectedEventHelper.Instance.EventInfo?.ExhibitorsDisplayName;
                // Null and empty both use the localized name.
                Title = !string.IsNullOrEmpty(customText) ? customText : strings.Exhibitors;

                if (Helpers.SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = Helpers.StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = Helpers.StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Reloads on every appearance, so changes made on pages opened from here show up
                // on return.
                _viewModel.GetData();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void SendMessageButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Uses whatever Email the last GetData loaded.
                NavigationService.GoToConversationDetailPage(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void AddMeetingButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                NavigationService.GoToAddMeeting(_viewModel.Email);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private async void DownloadDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // Only a tap whose parameter is a DocumentModel goes on.
                if (!(eventArgs is TappedEventArgs tappedEventArgs) ||
                    !(tappedEventArgs.Parameter is Api.Models.Guide.DocumentModel documentModel))
                {
                    return;
                }

                // Checked before the busy state is set, so the alert shows without a busy
                // indicator.
                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(strings.DocumentNotAvailable, strings.DocumentNotAvailableToUnregistered, strings.Close);
                    return;
                }

                // Sets the page's own IsBusy, while ViewDocument_OnTapped sets the view model's.
                IsBusy = true;
                await Helpers.CommonHelper.DownloadDocument(documentModel);
                IsBusy = false;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                // Clears the busy state even when the download throws.
                IsBusy = false;
            }
        }

        private async void ShareDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                if (!(eventArgs is TappedEventArgs tappedEventArgs) ||
                    !(tappedEventArgs.Parameter is Api.Models.Guide.DocumentModel documentModel))
                {
                    return;
                }

                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(strings.DocumentNotAvailable, strings.DocumentNotAvailableToUnregistered, strings.Close);
                    return;
                }

                IsBusy = true;
                // Fetches the document to a local file so the share sheet can attach it by path.
                var filePath = await Helpers.CommonHelper.FetchFileAsync(documentModel.DocumentUri, documentModel.FileName, false);
                var shareFileRequest = new ShareFileRequest
                {
                    File = new ShareFile(filePath),
                    PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                        ? Helpers.ViewHelper.GetBoundingRectangle(sender)
                        : System.Drawing.Rectangle.Empty,
                };

                // Awaited, so the busy state stays on until the share request returns.
                await Xamarin.Essentials.Share.RequestAsync(shareFileRequest);

                IsBusy = false;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                // Clears the busy state even when fetching or sharing throws.
                IsBusy = false;
            }
        }

        private async void ViewDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                if (!(eventArgs is TappedEventArgs tappedEventArgs) ||
                    !(tappedEventArgs.Parameter is Api.Models.Guide.DocumentModel documentModel))
                {
                    return;
                }

                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(strings.DocumentNotAvailable, strings.DocumentNotAvailableToUnregistered, strings.Close);
                    return;
                }

                _viewModel.IsBusy = true;

                // A false result means no viewer could open the file, which the user is told
                // through the alert below.
                var successfullyOpened = await Helpers.CommonHelper.OpenFileInPdfViewerOrNativeApplication(documentModel);
                if (!successfullyOpened)
                {
                    await DisplayAlert(strings.NoApplicationFoundTitle, strings.NoApplicationFoundMessage, strings.Close);
                }

                _viewModel.IsBusy = false;
            }
            catch (Exception exception)
            {
                exception.LogException();
                // Guards the case where the constructor failed before the view model was assigned;
                // this handler has no finally, so the busy state is cleared here.
                if (_viewModel != null)
                {
                    _viewModel.IsBusy = false;
                }
            }
        }
    }
}
