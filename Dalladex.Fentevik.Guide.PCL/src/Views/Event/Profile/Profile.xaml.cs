/*
 * Code-behind for an event profile page that creates a ProfileViewModel, subscribes to its error
 * event, asks it to load data and binds the page to it. User actions go back into that one view
 * model. The photo action sheet picks an image, captures one or clears it, and passes the image
 * bytes to UpdateProfileImage. The sharing switch and the focus handler both call SaveProfile. A
 * visibility flag set in OnAppearing makes the switch handler ignore toggles that arrive before
 * the page has appeared.
 */
using System;
using System.Runtime.CompilerServices;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Profile;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : BaseContentPage
    {
        /// <summary>
        /// The single view model instance, used both as the BindingContext and by every handler
        /// below.
        /// </summary>
        private readonly ProfileViewModel _viewModel;

        /// <summary>
        /// Stays false until OnAppearing runs and is never set back to false, so after the first
        /// appearance every toggle is handled.
        /// </summary>
        private bool IsPageVisible { get; set; }

        public Profile()
        {
            try
            {
                InitializeComponent();

                _viewModel = new ProfileViewModel();
                // The error handler is attached before GetData, so errors reported while loading
                // can reach OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.GetData();

                BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so constructing the page does not throw.
                ex.LogException();
            }
        }

        private void ChangeProfilePic(object sender, EventArgs args)
        {
            try
            {
                // The dialog and media work is posted to the main thread, so this handler returns
                // at once. The outer try only covers the posting, and the inner try covers the
                // awaited calls.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var action = await DisplayActionSheet(strings.ChangeProfilePic, strings.Cancel, null,
                            strings.ChooseFromLibrary, strings.TakePhoto, strings.RemovePhoto);

                        // The media plugin is initialised after the user chooses and before any
                        // pick or capture call.
                        await CrossMedia.Current.Initialize();

                        if (action == strings.ChooseFromLibrary)
                        {
                            // Returns null if the user backs out of the picker, which the null
                            // check below handles by doing nothing.
                            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                            {
                                PhotoSize = PhotoSize.Small,
                                CompressionQuality = 70,
                                SaveMetaData = false
                            });

                            if (file != null)
                            {
                                // The stream factory reopens the file each time the image loads,
                                // while the view model gets a separate byte copy read from
                                // file.Path.
                                ProfilePicImageView.Source = ImageSource.FromStream(() => file.GetStream());
                                _viewModel.UpdateProfileImage(System.IO.File.ReadAllBytes(file.Path));
                            }
                        }
                        else if (action == strings.TakePhoto)
                        {
                            // If either capability is missing, an alert is shown and the handler
                            // stops, so the check that follows always passes.
                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert(strings.NoCamera, strings.NoCameraAvailable, strings.Ok.ToUpper());
                                return;
                            }

                            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                            {
                                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                {
                                    AllowCropping = false,
                                    DefaultCamera = CameraDevice.Front,
                                    PhotoSize = PhotoSize.Small,
                                    CompressionQuality = 70,
                                    SaveMetaData = false
                                });

                                if (file != null)
                                {
                                    ProfilePicImageView.Source = ImageSource.FromStream(() => file.GetStream());
                                    _viewModel.UpdateProfileImage(System.IO.File.ReadAllBytes(file.Path));
                                }
                            } 
                        } 
                        else if(action == strings.RemovePhoto)
                        {
                            // A null image clears the stored picture; the displayed
                            // ProfilePicImageView source is left unchanged here.
                            _viewModel.UpdateProfileImage(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                IsPageVisible = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ShareInfo_OnToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (!IsPageVisible)
                    return;

                // Only switching sharing off asks for confirmation. If the user answers Cancel,
                // ShareProfile is set back to true.
                if (!e.Value)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            var response = await DisplayAlert(strings.HideProfile, strings.HideProfileDesc, strings.Continue, strings.Cancel);
                            if (!response)
                            {
                                _viewModel.ShareProfile = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException();
                        }
                    });
                }

                // Runs immediately, without waiting for the confirmation dialog, so the save uses
                // whatever value ShareProfile holds at that moment.
                _viewModel.SaveProfile();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Saves whenever the wired control raises this focus event. Unlike the other handlers,
        /// exceptions here are not caught.
        /// </summary>
        private void SaveProfile(object sender, FocusEventArgs e)
        {
            _viewModel.SaveProfile();
        }
    }
}
