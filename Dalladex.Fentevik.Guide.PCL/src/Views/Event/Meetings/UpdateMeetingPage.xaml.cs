/*
 * Code-behind for the page that edits an existing meeting. The constructor subscribes to the view
 * model's error and scroll events, binds the view model and then starts GetData. User actions all
 * go through the view model: adding participants through a popup callback, saving after validation
 * and a notify prompt, removing a participant or cancelling the meeting after confirmation, and
 * opening an attendee. Date and start-time changes ask the view model to recompute the end time.
 * The view model asks for scrolling through events, which this page answers by moving
 * UpdateMeetingPageScrollView to its top or to its last child.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Shared;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Meetings
{
    public partial class UpdateMeetingPage
    {
        private readonly UpdateMeetingViewModel _viewModel;

        public UpdateMeetingPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new UpdateMeetingViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.ScrollToTopEvent += OnScrollToTopEvent;
                _viewModel.ScrollToEndEvent += OnScrollToEndEvent;
                // Bound before GetData: binding the loaded start time would move the end to an hour after it.
                BindingContext = _viewModel;
                // GetData is not awaited here, so the constructor goes on to the toolbar setup
                // without waiting on any result it returns.
                _viewModel.GetData();
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem()
                    {
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                    });
                }

                ToolbarItems.Add(new ToolbarItem()
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnScrollToTopEvent(object sender, EventArgs e)
        {
            try
            {
                // Animated scroll to the origin, requested by the view model through
                // ScrollToTopEvent.
                UpdateMeetingPageScrollView.ScrollToAsync(0, 0, true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnScrollToEndEvent(object sender, EventArgs e)
        {
            try
            {
                // If the scroll view has no children, LastOrDefault returns null and no scroll
                // happens.
                var view = UpdateMeetingPageScrollView.Children.LastOrDefault();
                if (view != null)
                {
                    UpdateMeetingPageScrollView.ScrollToAsync(view, ScrollToPosition.End, true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void OnAddParticipantIconTapped(object sender, EventArgs e)
        {
            try
            {
                // The attendee is added only when the popup invokes this callback, not when the
                // popup is pushed.
                var attendeeSelectionPopupPage = new AttendeeSelectionPopupPage()
                {
                    OnAttendeeSelected = attendeeListItemViewModel => _viewModel.AddAttendeeToMeeting(attendeeListItemViewModel)
                };
                await this.Navigation.PushPopupAsync(attendeeSelectionPopupPage, true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Invalid data stops the save and scrolls back to the top; nothing is sent to the
                // view model.
                if (!_viewModel.IsDataValid())
                {
                    await UpdateMeetingPageScrollView.ScrollToAsync(0, 0, true);
                    return;
                }

                // DisplayAlert returns true for Yes, so that choice asks SaveMeeting to notify
                // users and No saves without notifying.
                var notifyUsers = await DisplayAlert(strings.SendNotificationsTitle, strings.SendMeetingUpdateNotificationsMessage, strings.Yes, strings.No);

                _viewModel.SaveMeeting(notifyUsers);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void OnDeleteButtonTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // Only tap gestures carrying a parameter are handled; the parameter's string form
                // is taken as the participant's email.
                if (!(eventArgs is TappedEventArgs parameterEventArgs))
                {
                    return;
                }

                var userEmail = parameterEventArgs.Parameter.ToString();

                // An empty email identifies no participant, so nothing is removed.
                if (string.IsNullOrEmpty(userEmail))
                {
                    return;
                }

                // The remove action is the accept button, so only that choice gives true and goes
                // on to the removal.
                var shouldDeleteUser = await DisplayAlert(strings.RemoveParticipantTitle, strings.RemoveParticipantMessage, strings.RemoveButtonText, strings.Cancel);
                if (!shouldDeleteUser)
                {
                    return;
                }

                _viewModel.RemoveAttendeeFromMeeting(userEmail);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void OnDateChanged(object sender, DateChangedEventArgs e)
        {
            try
            {
                // This can run during InitializeComponent, before _viewModel is assigned, so the
                // null check stops the handler from acting then.
                if (_viewModel == null)
                {
                    return;
                }

                _viewModel.AdjustEndTimeForNewStartDateTime();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Handles PropertyChanged without filtering on PropertyName, so any property change on the
        /// sender recomputes the end time, not only time changes.
        /// </summary>
        private void OnStartTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            try
            {
                if (_viewModel == null)
                {
                    return;
                }

                _viewModel.AdjustEndTimeForNewStartDateTime();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private async void OnCancelMeetingTapped(object sender, EventArgs e)
        {
            try
            {
                // CancelMeeting is the accept button; choosing DoNotCancel returns false and
                // leaves the meeting as it is.
                var canceling =
                    await DisplayAlert(strings.Confirm, strings.CancelMeetingMessage, strings.CancelMeeting, strings.DoNotCancel);
                if (!canceling)
                {
                    return;
                }

                _viewModel.DeleteMeeting();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AttendeeListItem_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // The as-casts give null for other event args or parameter types, and such taps
                // are ignored.
                var tappedAttendee = (eventArgs as TappedEventArgs)?.Parameter as AttendeeForMeetingViewModel;
                if (tappedAttendee == null)
                {
                    return;
                }

                _viewModel.GoToSelectedAttendee(tappedAttendee);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
