/*
 * Shows and saves the signed-in attendee's profile for the selected event. ShowProfile fills the
 * bound fields and keeps a separate copy in _savedProfile; GetData calls it first with the profile
 * held by SelectedEventHelper and again with the server's answer. SaveProfile builds a new
 * AttendeeModel from the fields and, holding a lock that admits one save at a time, compares it
 * with _savedProfile and sends it only when something changed; the sent model then becomes the
 * saved copy and the helper's profile. UpdateProfileImage sends the image on its own and writes
 * the returned address into the field, the saved copy and the helper's profile.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Profile
{
    /// <summary>
    /// The signed-in attendee's own profile for the selected event. Each field is saved as the
    /// user leaves it, and the photo is saved as soon as it is chosen.
    /// </summary>
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Applies to the first and last names after trimming: 50 characters pass and 51 are
        /// rejected.
        /// </summary>
        private const int MaxLengthName = 50;

        /// <summary>
        /// With a count of one, only one save holds the lock; WaitAsync queues the others in turn.
        /// </summary>
        private readonly SemaphoreSlim _saveLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Stays null until ShowProfile gets a profile; SaveProfile does nothing while it is null.
        /// </summary>
        private AttendeeModel _savedProfile;
        private string _firstName;
        private string _lastName;
        private string _title;
        private string _organization;
        private string _email;
        private string _photoUri;
        private bool _shareProfile;

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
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

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Falls back to the default profile image when the attendee has no photo.
        /// </summary>
        public string PhotoUri
        {
            // Only the getter falls back, so the field itself stays empty and an empty value from
            // the server still shows the default image.
            get => string.IsNullOrEmpty(_photoUri) ? StringHelper.PrependFolderNameToUwpImageName(SelectedEventHelper.DefaultProfileImage) : _photoUri;
            set => SetProperty(ref _photoUri, value);
        }

        public bool ShareProfile
        {
            get => _shareProfile;
            set
            {
                if (SetProperty(ref _shareProfile, value))
                {
                    // ProfileStatusString is computed from ShareProfile, so its change is raised
                    // here.
                    RaisePropertyChange(nameof(ProfileStatusString));
                }
            }
        }

        public string ProfileStatusString => ShareProfile ? strings.ProfileStatusVisible : strings.ProfileStatusHidden;

        public ProfileViewModel()
        {
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                // This only navigates; the constructor still finishes.
                NavigationService.GoToRootPage();
            }
        }

        /// <summary>
        /// Shows the profile already loaded with the event at once, then refreshes it from the
        /// server.
        /// </summary>
        public async void GetData()
        {
            try
            {
                // ShowProfile ignores null, so with no profile held by the helper the fields stay
                // empty until the fetch returns.
                ShowProfile(SelectedEventHelper.Instance.UserProfile);

                // A signed-out user keeps the locally held profile, with no fetch and IsLoaded
                // left unset.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return;
                }

                IsBusy = true;
                // The email is read here and passed to the worker.
                var email = SettingsHelper.Instance.Email;
                var apiResult = await Task.Run(() => GuideApiClient.GetAttendee(email));
                // On failure the locally held profile stays on screen and stays the saved copy.
                if (apiResult?.Data == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                ShowProfile(apiResult.Data);
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves only when a field differs from the last saved profile; names are required and
        /// limited to 50 characters, and an invalid edit is reported and not saved.
        /// </summary>
        public async void SaveProfile()
        {
            try
            {
                // Without a loaded profile there are no ids to send, so nothing is saved.
                if (_savedProfile == null)
                {
                    return;
                }

                // The trimmed names are written back, so the page shows what is saved.
                FirstName = FirstName?.Trim();
                LastName = LastName?.Trim();
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                {
                    ShowErrorMessage(strings.ProfileSettings, strings.RequiredField);
                    return;
                }

                if (FirstName.Length > MaxLengthName || LastName.Length > MaxLengthName)
                {
                    ShowErrorMessage(strings.ProfileSettings, strings.ShortNameErrorMessage);
                    return;
                }

                // Ids, email and photo come from the saved copy, so this save cannot change them,
                // and a photo set by UpdateProfileImage is carried along.
                var profile = new AttendeeModel
                {
                    RegistrationId = _savedProfile.RegistrationId,
                    UserId = _savedProfile.UserId,
                    Email = _savedProfile.Email,
                    PhotoUri = _savedProfile.PhotoUri,
                    FirstName = FirstName,
                    LastName = LastName,
                    Title = Title?.Trim(),
                    Organization = Organization?.Trim(),
                    ShareProfile = ShareProfile
                };

                // One save at a time, each compared with what the one before it saved, so that
                // hiding the profile and at once cancelling sends both changes, in order.
                await _saveLock.WaitAsync();
                try
                {
                    // The fields are compared after trimming, so adding only a trailing space to
                    // the title sends nothing. The copied fields are left out because they always
                    // equal the saved copy.
                    if (profile.FirstName == _savedProfile.FirstName && profile.LastName == _savedProfile.LastName &&
                        profile.Title == _savedProfile.Title && profile.Organization == _savedProfile.Organization &&
                        profile.ShareProfile == _savedProfile.ShareProfile)
                    {
                        return;
                    }

                    // The model was built before the lock, so a queued save sends the values from
                    // when it started.
                    var apiResult = await Task.Run(() => GuideApiClient.UpdateAttendee(profile));
                    if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || !apiResult.Data)
                    {
                        GeneralErrorApiResultHandle(apiResult?.ResultCode);
                        return;
                    }

                    // The sent model becomes the baseline for the next comparison; after a failure
                    // the old baseline stays, so the same edit is sent again on the next save.
                    _savedProfile = profile;
                    SelectedEventHelper.Instance.UserProfile = profile;
                    // The menu header shows the name, so it is rebuilt.
                    MessagingCenter.Send(string.Empty, nameof(RootPage.Messages.ProfileImageUpdated));
                }
                finally
                {
                    // Released in finally, so an early return or a failed call does not block
                    // later saves.
                    _saveLock.Release();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Null removes the photo. The server answers with the new photo's address.
        /// </summary>
        public async void UpdateProfileImage(byte[] profileImage)
        {
            try
            {
                IsBusy = true;
                // The image bytes are passed to the call as they are; null removes the photo.
                var apiResult = await Task.Run(() => GuideApiClient.UpdateProfileImage(profileImage));
                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                // A null or empty address makes PhotoUri show the default image.
                PhotoUri = apiResult.Data;
                if (_savedProfile != null)
                {
                    // The saved copy is patched in place, so the next SaveProfile sends the new
                    // address rather than the old one.
                    _savedProfile.PhotoUri = apiResult.Data;
                }

                if (SelectedEventHelper.Instance.UserProfile != null)
                {
                    // The helper's profile is patched too, so a later GetData shows the new photo
                    // before the fetch returns.
                    SelectedEventHelper.Instance.UserProfile.PhotoUri = apiResult.Data;
                }

                // The root page is told the photo changed, so the menu header can show the new
                // one.
                MessagingCenter.Send(string.Empty, nameof(RootPage.Messages.ProfileImageUpdated));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ShowProfile(AttendeeModel profile)
        {
            // A null profile leaves both the shown fields and the saved copy as they were.
            if (profile == null)
            {
                return;
            }

            // A copy is kept, so edits are compared with what the server last accepted.
            _savedProfile = new AttendeeModel
            {
                RegistrationId = profile.RegistrationId,
                UserId = profile.UserId,
                Email = profile.Email,
                PhotoUri = profile.PhotoUri,
                FirstName = profile.FirstName,
                LastName = profile.LastName,
                Title = profile.Title,
                Organization = profile.Organization,
                ShareProfile = profile.ShareProfile
            };

            // The fields are filled from the incoming profile; Email is shown here but SaveProfile
            // takes the email from the saved copy instead.
            FirstName = profile.FirstName;
            LastName = profile.LastName;
            Title = profile.Title;
            Organization = profile.Organization;
            Email = profile.Email;
            PhotoUri = profile.PhotoUri;
            ShareProfile = profile.ShareProfile;
        }
    }
}
