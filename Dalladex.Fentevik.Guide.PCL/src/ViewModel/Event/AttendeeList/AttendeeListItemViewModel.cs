/*
 * Maps one attendee record from the API into a list row, deriving its display name and
 * alphabetical group label from the selected event's first-name-or-last-name sort setting.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList
{
    public class AttendeeListItemViewModel
    {
        private string _photoUri;
        public int RegistrationId { get; set; }

        public int? UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Organization { get; set; }

        public string Title { get; set; }

        public string GroupLabel { get; set; }

        public string FullNameString => $"{FirstName} {LastName}";

        /// <summary>
        /// Re-evaluated on each read: with the first-name setting, Ann Lee shows as "Ann Lee",
        /// otherwise as "Lee, Ann".
        /// </summary>
        public string FullNameForList => SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? $"{FirstName} {LastName}" : $"{LastName}, {FirstName}";

        public bool ShareProfile { get; set; }

        public bool RegistrationTypeIncludedInAttendeeList { get; set; }

        /// <summary>
        /// Falls back to the event's default profile image, passed through the UWP folder-prefix
        /// helper, when no photo address is set.
        /// </summary>
        public string PhotoUri
        {
            get
            {
                if (!string.IsNullOrEmpty(_photoUri))
                    return _photoUri;

                return StringHelper.PrependFolderNameToUwpImageName(SelectedEventHelper.DefaultProfileImage);
            }
            set => _photoUri = value;
        }

        public AttendeeListItemViewModel()
        {

        }

        public AttendeeListItemViewModel(EventAttendeeListItemModel apiEventAttendee)
        {
            try
            {
                // A null record leaves every property at its default.
                if (apiEventAttendee == null)
                    return;

                RegistrationId = apiEventAttendee.RegistrationId;
                UserId = apiEventAttendee.UserId;
                FirstName = apiEventAttendee.FirstName;
                LastName = apiEventAttendee.LastName;
                Email = apiEventAttendee.Email;
                Organization = apiEventAttendee.Organization;
                Title = apiEventAttendee.Title;
                // Fixed at construction from the sort setting: the upper-cased first letter of
                // FirstName or LastName, such as "S" for last name "smith", or empty when that
                // name is empty.
                GroupLabel = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? string.IsNullOrEmpty(FirstName) ? string.Empty : FirstName[0].ToString().ToUpper() : string.IsNullOrEmpty(LastName) ? string.Empty : LastName[0].ToString().ToUpper();
                PhotoUri = apiEventAttendee.PhotoUri;
                ShareProfile = apiEventAttendee.ShareProfile;
                RegistrationTypeIncludedInAttendeeList = apiEventAttendee.RegistrationTypeIncludedInAttendeeList;
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, leaving the properties assigned so far.
                ex.LogException();
            }
        }
    }
}
