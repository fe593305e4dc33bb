/*
 * Shows one meeting's details and lets the current user accept or decline the invitation. The
 * constructor checks that SelectedEventHelper and SelectedMeetingHelper are loaded, keeps the
 * meeting id and builds both commands. GetData then copies the cached meeting info from
 * SelectedMeetingHelper into the bindable properties. Accept and decline share one flow: post the
 * new status, update MeetingUserStatus so the links switch, show the success flag for two seconds
 * and pop the page.
 */
using System;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;
using ResultCodes = Dalladex.Fentevik.Api.Models.ResultCodes;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    public class MeetingDetailsViewModel : MeetingViewModel
    {
        private string _formattedMeetingDate;
        private int _participantCount;
        private MeetingUserStatuses _meetingUserStatus;
        private bool _isDeclineMeetingDisabled;

        public string FormattedMeetingDate
        {
            get { return _formattedMeetingDate; }
            set
            {
                _formattedMeetingDate = value;
                RaisePropertyChange("FormattedMeetingDate");
            }
        }

        /// <summary>
        /// At most one link shows at a time. Accepted offers decline, Declined offers accept, and
        /// any other status, such as Invited, shows neither.
        /// </summary>
        public bool ShowDeclineLink => MeetingUserStatus == MeetingUserStatuses.Accepted;
        public bool ShowAcceptLink => MeetingUserStatus == MeetingUserStatuses.Declined;

        public int ParticipantCount
        {
            get { return _participantCount; }
            set
            {
                _participantCount = value;
                RaisePropertyChange("ParticipantCount");
            }
        }

        /// <summary>
        /// ShowAcceptLink and ShowDeclineLink are computed from this value and have no setters, so
        /// this setter raises change notifications for them too.
        /// </summary>
        public MeetingUserStatuses MeetingUserStatus
        {
            get { return _meetingUserStatus; }
            set
            {
                _meetingUserStatus = value;
                RaisePropertyChange("MeetingUserStatus");
                RaisePropertyChange("ShowAcceptLink");
                RaisePropertyChange("ShowDeclineLink");
            }
        }

        public bool IsDeclineMeetingDisabled
        {
            get { return _isDeclineMeetingDisabled; }
            set
            {
                _isDeclineMeetingDisabled = value;
                RaisePropertyChange("IsDeclineMeetingDisabled");
            }
        }

        /// <summary>
        /// An unloaded event just returns, with no commands created. A loaded event without a
        /// usable meeting, one whose id is 0 or less, sends the app to the root page. The ||
        /// short-circuits, so MeetingInfo is only read when the helper reports it is loaded.
        /// </summary>
        public MeetingDetailsViewModel()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    return;
                }

                if (!SelectedMeetingHelper.Instance.IsLoaded() || SelectedMeetingHelper.Instance.MeetingInfo.MeetingId <= 0)
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                MeetingId = SelectedMeetingHelper.Instance.MeetingInfo.MeetingId;

                InitializeAcceptCommand();
                InitializeDeclineCommand();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public Command AcceptCommand { get; set; }

        public Command DeclineCommand { get; set; }

        /// <summary>
        /// Makes no API call. It copies SelectedMeetingHelper's MeetingInfo into the base
        /// properties. Date keeps the day of the start, while StartTime and EndTime keep only times
        /// of day. IsLoaded is set in finally, so it becomes true even after a null meeting or a
        /// logged exception.
        /// </summary>
        public void GetData()
        {
            try
            {
                IsBusy = true;

                var apiMeetingDetails = SelectedMeetingHelper.Instance.MeetingInfo;

                //if failed to load, throw back to root page
                if (null == apiMeetingDetails)
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                Title = apiMeetingDetails.Title;
                Location = apiMeetingDetails.Location;
                Description = apiMeetingDetails.Description;

                Date = apiMeetingDetails.StartDate.Date;
                StartTime = apiMeetingDetails.StartDate.TimeOfDay;
                EndTime = apiMeetingDetails.EndDate.TimeOfDay;
                MeetingUserStatus = apiMeetingDetails.MeetingUserStatus;

                MeetingAttendees = ConvertModelHelper.ConvertApiUsersForMeetingToViewModels(apiMeetingDetails.MeetingUsers);
                // ParticipantCount is the number of rows the converter returned for the meeting's
                // users.
                ParticipantCount = MeetingAttendees.Count;

                FormattedMeetingDate =
                    StringHelper.GetMeetingTimeString(apiMeetingDetails.StartDate, apiMeetingDetails.EndDate);

                IsDeclineMeetingDisabled = SelectedEventHelper.Instance.EventInfo.IsDeclineMeetingDisabled;
            }
            catch (Exception e)
            {
                e.LogException();
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Success needs all three conditions: a result, a Success code and Data true. Otherwise
        /// the accept error shows and the status is left unchanged.
        /// </summary>
        private void InitializeAcceptCommand()
        {
            AcceptCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;

                    var apiResult = GuideApiClient.SetMeetingUserStatus(MeetingId, MeetingUserStatuses.Accepted);
                    if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || !apiResult.Data)
                    {
                        ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToAcceptMeetingInvite);

                        return;
                    }

                    ShowActionSuccessfulMessage = true;
                    
                    //Update the current screen to show this value change
                    MeetingUserStatus = MeetingUserStatuses.Accepted;

                    // IsBusy is cleared before the two-second delay, unlike on the add screen, so
                    // the page is not busy while the success message shows. Finally clears it
                    // again.
                    IsBusy = false;
                    
                    // The await ends once the reset is posted to the main thread, and then the
                    // page is popped. If MainPage is not a FlyoutPage the cast throws, and the
                    // exception is logged.
                    await Task.Delay(2000).
                        ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ShowActionSuccessfulMessage)
                            {
                                ShowActionSuccessfulMessage = false;
                            }
                        }));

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

        /// <summary>
        /// Mirrors the accept command, using Declined and the decline error text. A successful
        /// decline flips the links so that accept is offered until the page pops.
        /// </summary>
        private void InitializeDeclineCommand()
        {
            DeclineCommand = new Command(async () =>
            {
                try
                {
                    IsBusy = true;

                    var apiResult = GuideApiClient.SetMeetingUserStatus(MeetingId, MeetingUserStatuses.Declined);
                    if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || !apiResult.Data)
                    {
                        ShowErrorMessage(strings.GeneralErrorTitle, strings.UnableToDeclineMeetingInvite);

                        return;
                    }

                    ShowActionSuccessfulMessage = true;
                    
                    //Update the current screen to show this value change
                    MeetingUserStatus = MeetingUserStatuses.Declined;

                    IsBusy = false;

                    await Task.Delay(2000).
                        ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ShowActionSuccessfulMessage)
                            {
                                ShowActionSuccessfulMessage = false;
                            }
                        }));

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
