/*
 * Shows the responses to a posted poll, using a view model built from the detail page's view
 * model. The page asks the view model to redraw when its size really changes, fetches data and
 * starts the view model's timer each time it appears, and stops that timer when it disappears, so
 * the timer runs only while the page is on screen.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class ModeratorPostedPollResponsesPage : BaseContentPage
    {
        private readonly ModeratorPostedPollResponsesViewModel _viewModel;
        /// <summary>
        /// Static, so the last size seen is shared by every instance of this page; a new page that
        /// opens at the same size as the previous one skips its first Redraw.
        /// </summary>
        private static double _savedWidth = 0.0;
        private static double _savedHeight = 0.0;

        public ModeratorPostedPollResponsesPage(ModeratorPostedPollDetailViewModel pollDetailViewModel)
        {
            InitializeComponent();

            _viewModel = new ModeratorPostedPollResponsesViewModel(pollDetailViewModel);
            BindingContext = _viewModel;
            SizeChanged += OnSizeChanged;

            if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToProfile),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                    Order = ToolbarItemOrder.Secondary,
                    Priority = 0
                });
            }
            ToolbarItems.Add(new ToolbarItem
            {
                Command = new Command(NavigationService.GoToEventDashboardPage),
                IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
            });
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // return if the size change is not significant
                if (Math.Abs(Height - _savedHeight) < 0.1 &&
                    Math.Abs(Width - _savedWidth) < 0.1)
                {
                    // Both sides must move by less than 0.1 to skip: going from 640×360 to
                    // 640.05×360 returns here, while 640×360 to 360×640 stores the new size and
                    // redraws.
                    return;
                }

                _savedHeight = Height;
                _savedWidth = Width;

                _viewModel.Redraw();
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

                if (_viewModel == null)
                {
                    return;
                }

                // Runs on every appearance, not only the first, so coming back to the page fetches
                // data again before the timer restarts.
                _viewModel.GetData();
                _viewModel.StartTimer();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                if (_viewModel == null)
                {
                    return;
                }

                // Pairs with StartTimer in OnAppearing.
                _viewModel.StopTimer();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
