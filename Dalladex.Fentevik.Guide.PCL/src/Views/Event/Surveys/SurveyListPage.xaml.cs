/*
 * Code-behind for the event's survey list. It binds a SurveyListViewModel, adds the profile and
 * home toolbar items, and passes tapped surveys to the view model class for navigation. Unlike the
 * sponsor list, it calls GetData on every appearance with no loaded check, and it sets no title
 * here. Handlers log and swallow their exceptions.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Surveys
{
    public partial class SurveyListPage : BaseContentPage
    {
        private readonly SurveyListViewModel _viewModel;
        
        public SurveyListPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new SurveyListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

                BindingContext = _viewModel;

                // The profile item is added only for users registered for the selected event, and
                // the home item is always added.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png"),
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
                // Runs on every appearance, so the list is fetched again each time the page comes
                // back into view.
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Tapped items of any other type are ignored.
                if (e.Item is SurveySummaryViewModel itemTapped)
                {
                    // GoToSelectedItem is static, so navigation does not use this page's view
                    // model instance.
                    SurveyListViewModel.GoToSelectedItem(itemTapped);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
