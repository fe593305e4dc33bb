/*
 * Lists the attendees of the selected event. The constructor builds and binds the view model and
 * adds the toolbar items. OnAppearing refreshes the profile status on each appearance but fetches
 * data only while IsLoaded is false. Tapping an attendee hands that item to the view model for
 * navigation. The profile toolbar item and the profile-status link both go through GoToProfile,
 * which clears IsLoaded first so the list is fetched again when the page reappears. Each method
 * catches and logs its exceptions.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.AttendeeList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendeeListPage : BaseContentPage
    {  
        readonly AttendeeListViewModel _viewModel;
  

        public AttendeeListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new AttendeeListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;   

                BindingContext = _viewModel;

                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(GoToProfile),
                        Priority = 0,
                        Order = ToolbarItemOrder.Secondary,
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Being async void, the method returns to the caller at the await. Failures thrown after
        /// the await still resume inside the try block and are logged.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewModel.UpdateProfileStatus();
                // IsLoaded stops a new fetch each time the page reappears; within this class it is
                // only cleared by GoToProfile.
                if (!_viewModel.IsLoaded)
                    await _viewModel.GetData();
  
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

    

        void OnItemTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // A tap without an attendee item as its parameter, or with args that are not
                // TappedEventArgs, yields null and is ignored.
                var parameter = (eventArgs as TappedEventArgs)?.Parameter as AttendeeListItemViewModel;
                if (parameter == null)
                    return;

                _viewModel.GoToSelectedItem(parameter);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ProfileStatusLinkTapped(object sender, EventArgs e)
        {
            try
            {
                GoToProfile();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }


        private void GoToProfile()
        {
            try
            {
                // The flag is cleared before navigating, so the next OnAppearing reloads the list
                // and shows changes made on the profile page. If navigation throws, the flag stays
                // false and the next appearance reloads anyway.
                _viewModel.IsLoaded = false;
                NavigationService.GoToProfile();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
