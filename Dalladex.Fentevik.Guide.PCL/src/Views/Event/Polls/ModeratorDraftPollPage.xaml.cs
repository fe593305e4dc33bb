/*
 * Code-behind for a Xamarin.Forms page where a moderator edits a poll draft for a session. The
 * constructor builds the view model from the session id, title and optional poll id, and binds the
 * page to it. Each handler collects input through prompts or confirmation dialogs, then hands the
 * result to that view model to add, replace or remove options, or to save, post or delete the
 * poll. Every handler wraps its body in a try/catch that logs the exception instead of letting it
 * leave the handler.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Polls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModeratorDraftPollPage
    {
        /// <summary>
        /// Assigned only in the constructor and shared by every handler below.
        /// </summary>
        readonly ModeratorDraftPollViewModel _viewModel;
        public ModeratorDraftPollPage(int selectedSessionId, string selectedSessionTitle, int? pollId)
        {
            try
            {
                InitializeComponent();
                // The nullable poll id is passed through unchanged.
                _viewModel = new ModeratorDraftPollViewModel(selectedSessionId, selectedSessionTitle, pollId);
                // Lets the view model surface errors through this page's handler.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so construction of the page still
                // completes.
                ex.LogException();
            }
        }

        async void AddOptions_Clicked(object sender, EventArgs e)
        {
            try
            {
                // DisplayPromptAsync returns null on cancel, so the blank check below covers both
                // cancel and empty input.
                var newOption = await DisplayPromptAsync(LocalizedResources.strings.AddOption, string.Empty);
                if (string.IsNullOrWhiteSpace(newOption))
                {
                    return;
                }
                // Trimming before the duplicate check makes "  Yes " match an existing "yes".
                newOption = newOption.Trim();
                // If the user enters an option that already exist in the poll answerOptions they'll get notified.
                if (_viewModel.AnswerOptions != null && _viewModel.AnswerOptions.Any(o => o.Equals(newOption, StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Matching ignores case under the current culture: adding "YES" when "yes"
                    // exists shows this alert and adds nothing.
                    await DisplayAlert(LocalizedResources.strings.OptionAlreadyExistsTitle,string.Format(LocalizedResources.strings.OptionAlreadyExistsMessage, newOption), LocalizedResources.strings.Ok);
                    return;
                }

                _viewModel.AddOption(newOption);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void DeleteOption_Tapped(object sender, EventArgs e)
        {
            try
            {
                var args = e as TappedEventArgs;
                // The tapped element's parameter must be the option text, and any non-string
                // parameter ends the handler.
                var option = args?.Parameter as string;

                if (option == null)
                {
                    return;
                }

                var doDelete = await DisplayAlert(LocalizedResources.strings.DeleteOption, LocalizedResources.strings.DeleteOptionMessage, LocalizedResources.strings.Delete, LocalizedResources.strings.Cancel);
                if (!doDelete)
                {
                    return;
                }

                // Reached only after the user picks Delete in the confirmation dialog.
                _viewModel.RemoveOption(option);
            }
            catch (Exception ex)
            {
                ex.LogException();

            }
        }

        async void PostPoll_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The confirmation and the unsaved-changes warning are separated by a blank line.
                var doPost = await DisplayAlert(LocalizedResources.strings.PostPoll, LocalizedResources.strings.PostPollConfirmationMessage + Environment.NewLine + Environment.NewLine  + LocalizedResources.strings.UnsavedChangesWillBeLost, LocalizedResources.strings.Post, LocalizedResources.strings.Cancel);
                if (!doPost)
                {
                    return;
                }

                _viewModel.PostPoll();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void DeletePoll_Tapped(object sender, EventArgs e)
        {
            try
            {
                var doDelete = await DisplayAlert(LocalizedResources.strings.DeletePoll, LocalizedResources.strings.DeletePollMessage, LocalizedResources.strings.Delete, LocalizedResources.strings.Cancel);
                if (!doDelete)
                {
                    return;
                }

                _viewModel.DeletePoll();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Save the poll as a local draft
        /// </summary>
        void SaveButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Unlike posting or deleting, saving asks for no confirmation.
                _viewModel.SavePoll();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void EditOption_Tapped(object sender, EventArgs e)
        {
            try
            {
                var args = e as TappedEventArgs;
                var option = args?.Parameter as string;

                if (option == null)
                {
                    return;
                }
                // The prompt starts filled with the current option text, and -1 leaves its length
                // unlimited.
                var newValue = await DisplayPromptAsync(LocalizedResources.strings.AddOption, string.Empty, "OK", "Cancel", null, -1, null, option);
                // The null-conditional covers cancel, which returns null.
                newValue = newValue?.Trim();

                // This comparison is ordinal and case-sensitive, so "yes" edited to "Yes" passes
                // here but then matches the old "yes" in the case-insensitive check below and is
                // refused.
                if (string.IsNullOrWhiteSpace(newValue) || string.Equals(option, newValue))
                {
                    return;
                }

                // If the user enters an option that already exist in the poll answerOptions they'll get notified.
                if (_viewModel.AnswerOptions != null && _viewModel.AnswerOptions.Any(o => o.Equals(newValue, StringComparison.CurrentCultureIgnoreCase)))
                {
                    await DisplayAlert(LocalizedResources.strings.OptionAlreadyExistsTitle, string.Format(LocalizedResources.strings.OptionAlreadyExistsMessage,newValue), LocalizedResources.strings.Ok);
                    return;
                }

                // The old text identifies which option the new text replaces.
                _viewModel.ReplaceOption(option, newValue);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
