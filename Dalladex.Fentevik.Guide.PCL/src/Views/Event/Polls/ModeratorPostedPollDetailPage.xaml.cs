/*
 * Shows a poll the moderator has already posted, in read-only form. The constructor builds the
 * view model from the poll id, hooks its error and answer-choices-changed events, binds it and
 * asks it for data. When the view model reports the choices, ShowPollQuestionDetail appends an
 * instruction label and a disabled options list to PollQuestionDetail. The view-responses button
 * only forwards to the view model.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class ModeratorPostedPollDetailPage : BaseContentPage
    {
        private readonly ModeratorPostedPollDetailViewModel _viewModel;

        public ModeratorPostedPollDetailPage(int pollId)
        {
            // Any exception during setup is logged and swallowed, so the page still opens,
            // possibly without a view model or toolbar items.
            try
            {
                InitializeComponent();

                _viewModel = new ModeratorPostedPollDetailViewModel(pollId);
                // Both handlers are attached before GetData is called, so nothing the fetch raises
                // is missed.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.PollAnswerChoicesChangedEvent += ShowPollQuestionDetail;
                BindingContext = _viewModel;

                _viewModel.GetData();

                // The profile shortcut is offered only to users registered for the selected event;
                // the home item below is added in every case.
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
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Runs each time the view model raises PollAnswerChoicesChangedEvent and only appends to
        /// PollQuestionDetail, so every raise adds another label and options list below the earlier
        /// ones.
        /// </summary>
        private void ShowPollQuestionDetail()
        {
            try
            {
                //Add Label based on Question's Type
                if (_viewModel.QuestionType == QuestionType.MultiselectCheckbox)
                {
                    // Multiselect questions get the "select one or more" hint; every other
                    // question type falls to the else branch and gets "select one".
                    var selectOneOrMoreLabel = new Label
                    {
                        Text = strings.SelectOneOrMore,
                        FontSize = 16,
                        TextColor = (Color)Application.Current.Resources["AccentTextColor"]
                    };
                    selectOneOrMoreLabel.Margin = new Thickness(
                        0, 20, 0, 0);
                    // Disabled, matching the options list below, so nothing in this block takes
                    // input.
                    selectOneOrMoreLabel.IsEnabled = false;
                    PollQuestionDetail.Children.Add(selectOneOrMoreLabel);
                }
                else
                {
                    var selectOneOnlyLabel = new Label
                    {
                        Text = strings.SelectOne,
                        FontSize = 16,
                        TextColor = (Color)Application.Current.Resources["AccentTextColor"]
                    };
                    selectOneOnlyLabel.Margin = new Thickness(
                        0, 20, 0, 0);
                    selectOneOnlyLabel.IsEnabled = false;
                    PollQuestionDetail.Children.Add(selectOneOnlyLabel);
                }

                // Bound to the view model's PollOptions and disabled, with no click, text or focus
                // handlers attached, so the options are shown but cannot be changed on this page.
                var pollOptionsStackLayout = new PollOptionsStackLayout
                {
                    ItemsSource = _viewModel.PollOptions,
                    Margin = new Thickness(
                        0, 10, 0, 10),
                    Padding = 0,
                    BackgroundColor = Color.Transparent,
                    IsEnabled = false
                };

                PollQuestionDetail.Children.Add(pollOptionsStackLayout);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void OnItemViewResponsesButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The page only logs what ViewResponses throws; everything else is left to the
                // view model.
                _viewModel.ViewResponses();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
