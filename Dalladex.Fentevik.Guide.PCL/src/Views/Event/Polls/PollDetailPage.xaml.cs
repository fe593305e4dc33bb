/*
 * Lets an attendee answer a poll. The constructor builds the view model from the event and poll
 * ids, hooks its error and answer-choices-changed events, binds it and requests data. When choices
 * arrive, ShowPollQuestionDetail adds an instruction label and an interactive options list whose
 * click, text and focus events come back to this page. Each handler changes IsSelected and
 * SelectionImageName on the view model's PollOptions, or leaves them alone, and then calls
 * RefreshSubmitButton so the submit button follows the current answers.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    public partial class PollDetailPage : BaseContentPage
    {
        private readonly PollDetailViewModel _viewModel;

        public PollDetailPage(int eventId, int pollId)
        {
            // Exceptions during setup are logged and swallowed; the page still opens, possibly
            // without a view model or toolbar items.
            try
            {
                InitializeComponent();

                _viewModel = new PollDetailViewModel(eventId, pollId);
                // Handlers are attached before GetData, so nothing the fetch raises is missed.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.PollAnswerChoicesChangedEvent += ShowPollQuestionDetail;
                BindingContext = _viewModel;

                _viewModel.GetData();

                // The profile item is added only for users registered for the selected event; the
                // home item is added in every case.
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
        /// Appends to PollQuestionDetail without clearing it, so each raise of
        /// PollAnswerChoicesChangedEvent adds another label and options list.
        /// </summary>
        private void ShowPollQuestionDetail()
        {
            try
            {
                //Add Label based on Question's Type
                if (_viewModel.QuestionType == QuestionType.MultiselectCheckbox)
                {
                    // Multiselect questions get "select one or more"; all other question types get
                    // "select one".
                    var selectOneOrMoreLabel = new Label
                    {
                        Text = LocalizedResources.strings.SelectOneOrMore,
                        FontSize = 16,
                        TextColor = (Color)Application.Current.Resources["AccentTextColor"]
                    };
                    selectOneOrMoreLabel.Margin = new Thickness(
                        0, 20, 0, 0);
                    PollQuestionDetail.Children.Add(selectOneOrMoreLabel);
                }
                else
                {
                    var selectOneOnlyLabel = new Label
                    {
                        Text = LocalizedResources.strings.SelectOne,
                        FontSize = 16,
                        TextColor = (Color)Application.Current.Resources["AccentTextColor"]
                    };
                    selectOneOnlyLabel.Margin = new Thickness(
                        0, 20, 0, 0);
                    PollQuestionDetail.Children.Add(selectOneOnlyLabel);
                }

                // Vertical container that fills and expands; the options list is its only child.
                var pollResponsesStackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };

                // Unlike the moderator's read-only view, this list stays enabled and its three
                // events are wired below, which is the only way answers reach the view model from
                // this page.
                var pollOptionsStackLayout = new PollOptionsStackLayout
                {
                    ItemsSource = _viewModel.PollOptions,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(
                        0, 10, 0, 10),
                    Padding = 0
                };

                //When Option is Clicked
                pollOptionsStackLayout.OptionClickedEvent += PollResponsesStackLayoutOnOptionClickedEvent;

                //When Other Option Text is Changed
                pollOptionsStackLayout.OtherOptionTextChangedEvent +=
                    PollResponsesStackLayoutOnOtherOptionTextChangedEvent;

                //When Other Option is Focused
                pollOptionsStackLayout.OtherOptionFocusedEvent += PollResponsesStackLayoutOnOtherOptionFocusedEvent;

                pollResponsesStackLayout.Children.Add(pollOptionsStackLayout);

                PollQuestionDetail.Children.Add(pollResponsesStackLayout);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Focusing the free-text "other" entry selects only the other option and clears every
        /// other choice. Only a single choice poll's "other" entry raises it.
        /// </summary>
        private void PollResponsesStackLayoutOnOtherOptionFocusedEvent(object sender, FocusEventArgs args)
        {
            try
            {
                // Selection and icon are set in the same pass so the checked image stays in step
                // with IsSelected; with options A, B and Other where A is chosen, focusing the
                // entry leaves only Other checked.
                foreach (var pollOption in _viewModel.PollOptions)
                {
                    pollOption.IsSelected = pollOption.IsOtherOption;
                    pollOption.SelectionImageName = pollOption.IsSelected
                        ? _viewModel.CheckedImage
                        : _viewModel.UnCheckedImage;
                }
                // Recomputed after the loop so the button sees the final selection.
                _viewModel.RefreshSubmitButton();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void PollResponsesStackLayoutOnOtherOptionTextChangedEvent(object sender, EventArgs args)
        {
            try
            {
                // Selection is untouched here; only the submit button state is recomputed as the
                // free text changes.
                _viewModel.RefreshSubmitButton();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void PollResponsesStackLayoutOnOptionClickedEvent(object sender, PollOptionModel selectedOption)
        {
            try
            {
                // A click without an option is ignored and leaves the submit button as it was.
                if (selectedOption == null)
                {
                    return;
                }

                //If poll question is of MultiselectCheckbox Type
                if (_viewModel.QuestionType == QuestionType.MultiselectCheckbox)
                {
                    //Toggle the selection
                    if (selectedOption.IsSelected)
                    {
                        // Written through PollOptions[selectedOption.Index] rather than to
                        // selectedOption, so Index must be the option's position in PollOptions;
                        // in multiselect mode every other option keeps its state.
                        _viewModel.PollOptions[selectedOption.Index].IsSelected = false;
                        _viewModel.PollOptions[selectedOption.Index].SelectionImageName = _viewModel.UnCheckedImage;
                    }
                    else
                    {
                        _viewModel.PollOptions[selectedOption.Index].IsSelected = true;
                        _viewModel.PollOptions[selectedOption.Index].SelectionImageName = _viewModel.CheckedImage;
                    }
                }
                // If poll is of Single Choice Type
                else
                {
                    // Clicking the option that is already chosen changes nothing, so the method
                    // returns before refreshing the submit button.
                    if (selectedOption.IsSelected)
                    {
                        return;
                    }

                    foreach (var pollOption in _viewModel.PollOptions)
                    {
                        // Options are matched by Index: with options 0, 1 and 2 and option 1
                        // chosen, clicking 2 unchecks 0 and 1 and checks 2, so only the clicked
                        // option stays selected.
                        pollOption.IsSelected = pollOption.Index == selectedOption.Index;
                        pollOption.SelectionImageName = pollOption.IsSelected
                            ? _viewModel.CheckedImage
                            : _viewModel.UnCheckedImage;
                    }
                }

                // Reached by both branches so the submit button reflects the new selection.
                _viewModel.RefreshSubmitButton();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
