using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    /// <summary>
    /// Edits an existing meeting taken from SelectedMeetingHelper. MeetingId is always set from it
    /// and is greater than zero when loaded.
    /// </summary>
    public class UpdateMeetingViewModel : MeetingViewModel
    {
        #region Constructors

        public UpdateMeetingViewModel()
        {
            try
            {
                // Go home if guide event is invalid #GuideEventStaticHelpers
                if (!SelectedEventHelper.Instance.IsLoaded()) return;

                // Go home if meeting isn't valid
                if (!SelectedMeetingHelper.Instance.IsLoaded() || SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // Set Meeting ID
                MeetingId = SelectedMeetingHelper.Instance.MeetingInfo.MeetingId;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Events

        public event EventHandler ScrollToEndEvent;
        public event EventHandler ScrollToTopEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds an invitee as Invited. The current user is then moved to the top of the list as
        /// creator, and the list is re-sorted.
        /// </summary>
        public void AddAttendeeToMeeting(AttendeeListItemViewModel attendeeToAdd)
        {
            try
            {
                // Require input
                if (string.IsNullOrEmpty(attendeeToAdd?.Email)) return;

                // Abort if guide event or meeting is invalid
                if (!SelectedEventHelper.Instance.IsLoaded() ||
                    !SelectedMeetingHelper.Instance.IsLoaded() ||
                    SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)
                {
                    return;
                }

                // Busy
                IsBusy = true;

                var newAttendee = new AttendeeForMeetingViewModel
                {
                    MeetingId = MeetingId,
                    UserId = attendeeToAdd.UserId.GetValueOrDefault(),
                    Email = attendeeToAdd.Email,
                    PhotoUri = attendeeToAdd.PhotoUri,
                    AttendeeFirstName = attendeeToAdd.FirstName,
                    AttendeeLastName = attendeeToAdd.LastName,
                    AttendeeOrganization = attendeeToAdd.Organization,
                    AttendeeTitle = attendeeToAdd.Title,
                    MeetingUserStatus = MeetingUserStatuses.Invited
                };

                // Do nothing if attendee already in list
                if (MeetingAttendees.Any(u => string.Equals(u.Email?.ToLower(), attendeeToAdd.Email.ToLower(), StringComparison.OrdinalIgnoreCase))) return;

                // If existing meeting, remove current user to guarantee that they are added as accepted
                RemoveAttendeeFromMeeting(SelectedEventHelper.Instance.UserProfile.Email);

                // Add to list
                MeetingAttendees.Add(newAttendee);

                // Modify below if you change how data is used in AttendeeListItemControl #AttendeeDisplayName
                MeetingAttendees = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? 
                    new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeFirstName).ThenBy(m => m.AttendeeLastName).ToList()) :
                    new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeLastName).ThenBy(m => m.AttendeeFirstName).ToList());

                // Always add current user (creating/updating a meeting means you need to attend it)
                AddCurrentUserAsMeetingCreatorToMeetingAttendeeList();

                // Trigger event to scroll to bottom of list
                ScrollToEndEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Done
                IsBusy = false;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The delete call itself runs
        /// synchronously on the calling thread.
        /// </summary>
        public async void DeleteMeeting()
        {
            try
            {
                // Abort if invalid
                if (MeetingId < 1 || !SelectedEventHelper.Instance.IsLoaded()) return;

                // Busy
                IsBusy = true;

                // Delete on server
                var deleteMeetingResponse = Helpers.GuideApiClient.DeleteMeeting(MeetingId);
                // A null response and a non-successful ResultCode are handled the same way.
                if (deleteMeetingResponse == null || deleteMeetingResponse.ResultCode != ResultCodes.Success)
                {
                    // Show error
                    ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToDeleteMeeting);
                    return;
                }

                // Show success message
                ShowActionSuccessfulMessage = true;
                // The success message stays visible for 2 seconds before the page closes. The
                // check skips the reset if something already hid it.
                await Task.Delay(2000);
                if (ShowActionSuccessfulMessage) // Skip if already hidden
                {
                    ShowActionSuccessfulMessage = false;
                }

                // Auto-close
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Done
                IsBusy = false;
            }
        }

        public async void GetData()
        {
            try
            {
                // Get info
                MeetingModel meetingInfo = null;
                // The shared meeting is read on a worker thread. A refresh that clears it yields
                // null, which is handled as an error by going home.
                await Task.Run(() => meetingInfo = SelectedMeetingHelper.Instance.MeetingInfo);// If event is refreshed while this is loading, we will error. Use null value as proxy for error in this case.
                if (meetingInfo == null)
                {
                    NavigationService.GoToRootPage();
                    return;
                }


                // Set UI fields
                Title = meetingInfo.Title;
                Location = meetingInfo.Location;
                Description = meetingInfo.Description;
                Date = meetingInfo.StartDate.Date;
                StartTime = meetingInfo.StartDate.TimeOfDay;
                // EndDate contributes only its time of day, so the end is rebuilt on StartDate's
                // day.
                EndTime = meetingInfo.EndDate.TimeOfDay;

                // Get meeting attendees
                MeetingAttendees = ConvertModelHelper.ConvertApiUsersForMeetingToViewModels(meetingInfo.MeetingUsers);

                // Modify below if you change how data is used in AttendeeListItemControl #AttendeeDisplayName
                MeetingAttendees = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ?
                    new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeFirstName).ThenBy(m => m.AttendeeLastName).ToList()) :
                    new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeLastName).ThenBy(m => m.AttendeeFirstName).ToList());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Always finish loading
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Removes by exact, case-sensitive Email and does nothing if there is no match. This is
        /// unlike the case-insensitive duplicate check in AddAttendeeToMeeting.
        /// </summary>
        public void RemoveAttendeeFromMeeting(string attendeeEmail)
        {
            try
            {
                // Require input
                if (string.IsNullOrEmpty(attendeeEmail)) return;

                // Abort if guide event or meeting is invalid
                if (!SelectedEventHelper.Instance.IsLoaded() ||
                    !SelectedMeetingHelper.Instance.IsLoaded() ||
                    SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)
                {
                    return;
                }

                // Busy
                IsBusy = true;

                // Get associated attendee
                var attendeeToRemove = MeetingAttendees.FirstOrDefault(u => u.Email == attendeeEmail);
                if (attendeeToRemove == null) return;

                // Remove from list
                MeetingAttendees.Remove(attendeeToRemove);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Done
                IsBusy = false;
            }
        }

        /// <summary>
        /// The meeting is validated, sent to the server, and then the page closes. Validation
        /// errors scroll the form to the top so they can be seen.
        /// </summary>
        public async void SaveMeeting(bool sendUpdateNotifications)
        {
            try
            {
                // Validate input
                if (!IsDataValid())
                {
                    ScrollToTopEvent?.Invoke(this, EventArgs.Empty);
                    return; // Error message handled on screen
                }

                // Busy
                IsBusy = true;

                var updatedMeetingModel = ConvertModelHelper.ConvertMeetingViewModelToApiModel(this, false);
                if (updatedMeetingModel == null)
                {
                    // Show error
                    ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToSaveMeetingMessage);
                    return;
                }

                // Update meeting
                var updatedMeetingResponse = GuideApiClient.UpdateMeeting(updatedMeetingModel, sendUpdateNotifications);
                if (updatedMeetingResponse == null || updatedMeetingResponse.ResultCode != ResultCodes.Success)
                {
                    // Show error
                    ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToSaveMeetingMessage);
                    return;
                }

                // Reload attendee list if there are any new attendees (need to update user ID)
                if (updatedMeetingModel.MeetingUsers.Any(m => m.UserId < 1)) SelectedEventHelper.Instance.ReloadAttendeeList();

                // Show success message
                ShowActionSuccessfulMessage = true;
                await Task.Delay(2000);
                if (ShowActionSuccessfulMessage) // Skip if already hidden
                {
                    ShowActionSuccessfulMessage = false;
                }

                // Auto-close
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Done
                IsBusy = false;
            }
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Inserts the current user at index 0, flagged as creator. The callers must have already
        /// removed any earlier entry for this user, or the user appears twice.
        /// </summary>
        private void AddCurrentUserAsMeetingCreatorToMeetingAttendeeList()
        {
            try
            {
                // Busy
                IsBusy = true;
                 
                var newAttendee = new AttendeeForMeetingViewModel
                {
                    UserId = SelectedEventHelper.Instance.UserProfile.UserId.GetValueOrDefault(),
                    Email = SelectedEventHelper.Instance.UserProfile.Email,
                    PhotoUri = SelectedEventHelper.Instance.UserProfile.PhotoUri,
                    AttendeeFirstName = SelectedEventHelper.Instance.UserProfile.FirstName,
                    AttendeeLastName = SelectedEventHelper.Instance.UserProfile.LastName,
                    AttendeeOrganization = SelectedEventHelper.Instance.UserProfile.Organization,
                    AttendeeTitle = SelectedEventHelper.Instance.UserProfile.Title,
                    IsMeetingCreator = true
                };

                // Always add existing user to top
                MeetingAttendees.Insert(0, newAttendee);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Done
                IsBusy = false;
            }
        }

        #endregion
    }
}
