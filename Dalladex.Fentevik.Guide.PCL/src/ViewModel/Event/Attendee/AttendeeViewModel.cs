/*
 * Shows another attendee's profile for the selected event. The constructor copies the name, title,
 * organization and photo from the list row and decides whether the messaging and meeting links
 * show. With no loaded event, it navigates to the root page and fills nothing. GetData is called
 * separately: it fetches the attendee by e-mail and overwrites those fields. It also filters the
 * event's session list down to the sessions the attendee registered for. Email is set only by the
 * constructor and is the key for that fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Attendee
{
    /// <summary>
    /// Another attendee's public profile. It starts from the attendee list row and is refreshed
    /// from the server; messaging and meeting links follow the event's settings.
    /// </summary>
    public class AttendeeViewModel : BaseViewModel
    {
        private string _fullName;
        private string _title;
        private string _organization;
        private string _photoUri;
        private bool _showMessagingLink;
        private bool _showMeetingLink;
        /// <summary>
        /// Stays null until GetData succeeds, because the constructor never fills it.
        /// </summary>
        private List<SessionListItemViewModel> _sessionList;

        /// <summary>
        /// Get-only, so it stays null when the constructor returns early. GetData then does
        /// nothing.
        /// </summary>
        public string Email { get; }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Organization
        {
            get => _organization;
            set => SetProperty(ref _organization, value);
        }

        public string PhotoUri
        {
            get => _photoUri;
            set => SetProperty(ref _photoUri, value);
        }

        public bool ShowMessagingLink
        {
            get => _showMessagingLink;
            set => SetProperty(ref _showMessagingLink, value);
        }

        public bool ShowMeetingLink
        {
            get => _showMeetingLink;
            set => SetProperty(ref _showMeetingLink, value);
        }

        /// <summary>
        /// The event's sessions that the attendee is registered for.
        /// </summary>
        public List<SessionListItemViewModel> SessionList
        {
            get => _sessionList;
            set => SetProperty(ref _sessionList, value);
        }

        public AttendeeViewModel(AttendeeListItemViewModel attendeeListItemViewModel)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // A null row leaves every field empty and both links hidden.
                if (attendeeListItemViewModel == null)
                {
                    return;
                }

                Email = attendeeListItemViewModel.Email;
                FullName = attendeeListItemViewModel.FullNameString;
                Title = attendeeListItemViewModel.Title;
                Organization = attendeeListItemViewModel.Organization;
                PhotoUri = attendeeListItemViewModel.PhotoUri;

                // Messages and meetings need the feature on, a registered user, and an attendee
                // who shares the profile and is not the user.
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // The e-mail match ignores case. With no user profile, the comparison is against
                // null, which never equals a non-empty Email, so contact is allowed.
                var canContact = SelectedEventHelper.Instance.IsUserRegisteredForEvent() && attendeeListItemViewModel.ShareProfile &&
                                 !string.IsNullOrEmpty(Email) && !string.Equals(Email, SelectedEventHelper.Instance.UserProfile?.Email, StringComparison.OrdinalIgnoreCase);
                ShowMessagingLink = canContact && eventInfo.ShowEventMessagesInApp;
                ShowMeetingLink = canContact && eventInfo.ShowEventMeetingsInApp;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Refreshes the profile fields; on failure the list row's values stay on screen.
        /// </summary>
        public async void GetData()
        {
            try
            {
                // Without an e-mail or a signed-in user, no fetch is made, the list row's values
                // remain, and IsLoaded is not set.
                if (string.IsNullOrEmpty(Email) || !SettingsHelper.Instance.IsUserSignedIn())
                {
                    return;
                }

                IsBusy = true;
                // async void means callers cannot await this method or see its exceptions; the
                // catch below logs them.
                var apiResult = await Task.Run(() => GuideApiClient.GetAttendee(Email));
                if (apiResult?.Data == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    // ResultCode is null here when no result object came back, and the handler
                    // receives that null.
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                FullName = apiResult.Data.GetFullName();
                Title = apiResult.Data.Title;
                Organization = apiResult.Data.Organization;
                // An empty photo from the server keeps the list row's photo instead of blanking
                // it.
                if (!string.IsNullOrEmpty(apiResult.Data.PhotoUri))
                {
                    PhotoUri = apiResult.Data.PhotoUri;
                }

                // A null session list leaves SessionList null through ?.. A null
                // RegisteredSessionIds makes == true false for every session, which gives an empty
                // list.
                SessionList = (await Task.Run(() => SelectedEventHelper.Instance.SessionList))?
                    .Where(s => apiResult.Data.RegisteredSessionIds?.Contains(s.EventSessionId) == true).ToList();
                // Set only after every field is updated, so an exception part-way leaves IsLoaded
                // unchanged.
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Runs after the early returns too, so the busy state is cleared on every path.
                IsBusy = false;
            }
        }
    }
}
