/*
 * Builds the attendee list for a new meeting and submits it. The constructor puts the current user
 * into MeetingAttendees as creator, optionally adds one attendee by email, and creates
 * SubmitCommand. Either AddAttendeeToMeeting overload can then add invitees. Each one removes the
 * current user, appends the invitee, re-sorts by the event's name order and puts the current user
 * back at index 0, so the creator stays at the top. All of this reads shared state from
 * SelectedEventHelper.Instance, which must be loaded first, and SubmitCommand validates, converts
 * this view model to an API model, posts it, briefly shows a success flag and pops the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xamarin.Forms;
using ResultCodes = Dalladex.Fentevik.Api.Models.ResultCodes;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    public class AddMeetingViewModel : MeetingViewModel
    {
        /// <summary>
        /// Raised after an attendee is added so the view can scroll to them. Only handlers attached
        /// after construction ever see it: during the constructor the event has no handlers, so the
        /// ?. skips the call.
        /// </summary>
        public event EventHandler ScrollToEndEvent;
        /// <summary>
        /// Raised when submission fails validation, so the view can scroll back up to where the
        /// problems show.
        /// </summary>
        public event EventHandler ScrollToTopEvent;
        
        public AddMeetingViewModel()
        {
        }

        /// <summary>
        /// With no loaded event this returns early, leaving the list empty and SubmitCommand not
        /// created here. Otherwise the order matters. The creator goes in first so that the email
        /// add sees them, and an attendeeEmail equal to the current user's own email is caught by
        /// that method's duplicate check instead of being added twice.
        /// </summary>
        public AddMeetingViewModel(string attendeeEmail = null)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    return;
                }

                AddCurrentUserAsMeetingCreatorToMeetingAttendeeList();
                AddAttendeeToMeeting(attendeeEmail);

                InitializeSubmitCommand();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Adds an invitee picked from the event attendee list. Nothing is added for a null item,
        /// an empty email, or an email already in MeetingAttendees in any letter case. Worked
        /// example with first-name sorting: [Me (creator), Zed] plus Amy becomes [Zed] after
        /// removing Me, [Zed, Amy] after adding, [Amy, Zed] after sorting and [Me, Amy, Zed] after
        /// reinserting the creator.
        /// </summary>
        public void AddAttendeeToMeeting(ViewModel.Event.AttendeeList.AttendeeListItemViewModel attendeeToAdd)
        {
            try
            {
                if (string.IsNullOrEmpty(attendeeToAdd?.Email)) { return; }
                IsBusy = true;

                // UserId falls back to 0 when the attendee has none, and SubmitCommand later
                // treats ids below 1 as people not yet known to the event. The status starts as
                // Invited, while only the creator entry carries IsMeetingCreator.
                AttendeeForMeetingViewModel userToAdd = new AttendeeForMeetingViewModel
                {
                    UserId = attendeeToAdd.UserId.GetValueOrDefault(),
                    Email = attendeeToAdd.Email,
                    PhotoUri = attendeeToAdd.PhotoUri,
                    AttendeeFirstName = attendeeToAdd.FirstName,
                    AttendeeLastName = attendeeToAdd.LastName,
                    AttendeeOrganization = attendeeToAdd.Organization,
                    AttendeeTitle = attendeeToAdd.Title,
                    MeetingUserStatus = MeetingUserStatuses.Invited
                };

                //if user already in the list do not add them again
                if (MeetingAttendees.Any(u => string.Equals(u.Email.ToLower(), attendeeToAdd.Email.ToLower(),
                    StringComparison.OrdinalIgnoreCase)))
                {
                    // Returning here still runs the finally block, so IsBusy is cleared.
                    return;
                }

                //if current user is a selected attendee, remove them because they will be added above and below
                //if they are already excluded, this will have no effect
                RemoveAttendeeFromMeeting(SelectedEventHelper.Instance.UserProfile.Email);

                //add selected attendee to list
                MeetingAttendees.Add(userToAdd);

                //re-sort list after adding attendee
                MeetingAttendees = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeFirstName).ThenBy(m => m.AttendeeLastName).ToList())
                    : new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeLastName).ThenBy(m => m.AttendeeFirstName).ToList());                

                //always add current user as first attendee in the list, even if previously removed
                AddCurrentUserAsMeetingCreatorToMeetingAttendeeList();

                //scroll to the added user so they are visible
                ScrollToEndEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Removes the first attendee whose Email matches. An empty email, an unloaded event or no
        /// match leaves the list as it is.
        /// </summary>
        public void RemoveAttendeeFromMeeting(string attendeeEmail)
        {
            try
            {
                if (string.IsNullOrEmpty(attendeeEmail) || !SelectedEventHelper.Instance.IsLoaded()) { return; }

                IsBusy = true;

                // Matching here is by exact, case-sensitive Email, unlike the case-insensitive
                // duplicate checks in the add methods.
                AttendeeForMeetingViewModel attendeeToRemove =
                    MeetingAttendees.FirstOrDefault(u => u.Email == attendeeEmail);

                if (attendeeToRemove == null) { return; }

                MeetingAttendees.Remove(attendeeToRemove);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds an attendee known only by email, as passed to the constructor. The email is looked
        /// up case-insensitively in the event's full attendee list to fill in name, photo,
        /// organization and title. An empty email, one already in the meeting, or one not found in
        /// the event list adds nothing.
        /// </summary>
        private void AddAttendeeToMeeting(string attendeeEmail)
        {
            try
            {
                if (string.IsNullOrEmpty(attendeeEmail) ||
                    MeetingAttendees.Any(u =>
                        string.Equals(u.Email, attendeeEmail, StringComparison.OrdinalIgnoreCase)))
                {
                    return;
                }

                //load more attendee details from the complete list
                ViewModel.Event.AttendeeList.AttendeeListItemViewModel attendeeToAdd =
                    SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(u =>
                        string.Equals(u.Email, attendeeEmail, StringComparison.OrdinalIgnoreCase));
                if (attendeeToAdd == null) { return; }

                // From here the steps match the public overload: build the Invited entry, remove
                // the creator, append, re-sort into a new collection, and reinsert the creator at
                // index 0.
                AttendeeForMeetingViewModel userToAdd = new AttendeeForMeetingViewModel
                {
                    UserId = attendeeToAdd.UserId.GetValueOrDefault(),
                    Email = attendeeToAdd.Email,
                    PhotoUri = attendeeToAdd.PhotoUri,
                    AttendeeFirstName = attendeeToAdd.FirstName,
                    AttendeeLastName = attendeeToAdd.LastName,
                    AttendeeOrganization = attendeeToAdd.Organization,
                    AttendeeTitle = attendeeToAdd.Title,
                    MeetingUserStatus = MeetingUserStatuses.Invited
                };

                //if current user is a selected attendee, remove them because they will be added above and below
                //if they are already excluded, this will have no effect
                RemoveAttendeeFromMeeting(SelectedEventHelper.Instance.UserProfile.Email);

                //add selected attendee to list
                MeetingAttendees.Add(userToAdd);

                //re-sort list after adding attendee
                MeetingAttendees = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeFirstName).ThenBy(m => m.AttendeeLastName).ToList())
                    : new ObservableCollection<AttendeeForMeetingViewModel>(MeetingAttendees.OrderBy(m => m.AttendeeLastName).ThenBy(m => m.AttendeeFirstName).ToList());

                //always add current user as first attendee in the list, even if previously removed
                AddCurrentUserAsMeetingCreatorToMeetingAttendeeList();

                //scroll to the added user so they are visible
                ScrollToEndEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds the creator entry from the current user's profile and inserts it at index 0. It
        /// does not look for an existing creator entry, so the add methods remove that entry first
        /// through RemoveAttendeeFromMeeting, and the constructor calls this once before any other
        /// add.
        /// </summary>
        private void AddCurrentUserAsMeetingCreatorToMeetingAttendeeList()
        {
            try
            {
                IsBusy = true;

                AttendeeForMeetingViewModel attendeeToAdd = new AttendeeForMeetingViewModel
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

                //always add current user as first attendee in the list
                MeetingAttendees.Insert(0, attendeeToAdd);
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs asynchronously when the view executes the command. Invalid data stops before IsBusy
        /// is set, any later failure shows the general error or is logged, and the finally block
        /// clears IsBusy on every path.
        /// </summary>
        private void InitializeSubmitCommand()
        {
            SubmitCommand = new Command(async () =>
            {
                try
                {
                    if (!IsDataValid())
                    {
                        ScrollToTopEvent?.Invoke(this, EventArgs.Empty);
                        return;
                    }

                    IsBusy = true;

                    MeetingModel meetingToAdd = ConvertModelHelper.ConvertMeetingViewModelToApiModel(this, false);
                    // A null conversion result is reported the same way as a failed API call, and
                    // the page stays open.
                    if (meetingToAdd == null)
                    {
                        ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToSaveMeetingMessage);

                        return;
                    }

                    // AddMeeting returns its result directly rather than a task. A null result or
                    // any code other than Success counts as failure.
                    var apiResult = GuideApiClient.AddMeeting(meetingToAdd);
                    if (apiResult == null || apiResult.ResultCode != ResultCodes.Success)
                    {
                        ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToSaveMeetingMessage);

                        return;
                    }

                    //Check if attendee list has new members that are not in the event. Call to fetch the attendee list again.
                    if (meetingToAdd.MeetingUsers.Any(m => m.UserId < 1))
                    {
                        // An id below 1 marks an invitee with no event user id, such as the 0 that
                        // GetValueOrDefault gives. The shared attendee list is then reloaded after
                        // the save.
                        SelectedEventHelper.Instance.ReloadAttendeeList();
                    }

                    // IsBusy stays true through the two-second message, since it is only cleared
                    // in finally after the page is popped.
                    ShowActionSuccessfulMessage = true;
                    // The continuation posts the reset to the main thread, and the await ends once
                    // that post is queued, so the pop can start before the flag is cleared. The
                    // check skips the write if the flag was already turned off.
                    await Task.Delay(2000).
                        ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ShowActionSuccessfulMessage)
                            {
                                ShowActionSuccessfulMessage = false;
                            }
                        }));

                    // Leaves the page by popping the detail navigation of the main FlyoutPage. If
                    // MainPage is not a FlyoutPage the cast throws, and the exception is only
                    // logged.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
                catch (Exception e)
                {
                    e.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}
