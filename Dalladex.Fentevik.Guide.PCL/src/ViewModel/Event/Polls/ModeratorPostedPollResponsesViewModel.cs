/*
 * Shows a moderator the live response tallies for one posted poll and refreshes them every few
 * seconds. The constructor copies the poll's question, session and option texts from a
 * ModeratorPostedPollDetailViewModel. GetData triggers GetPollResults, which fetches counts on a
 * background thread and passes them to the main thread. There, DisplayPollResults turns them into
 * one PollResponsesOptionViewModel per option, plus an optional Other row. Refreshing needs
 * StartTimer to have created the timer: each tick stops it and fetches, the finished fetch starts
 * it again so the interval counts from the end of the previous fetch, and StopTimer ends this
 * cycle by discarding the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Xamarin.Forms;
using System.Timers;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using ResultCodes = Dalladex.Fentevik.Api.Models.ResultCodes;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    public class ModeratorPostedPollResponsesViewModel : BaseViewModel
    {
        /// <summary>
        /// Any idiom other than phone gets the 24-point title and the HiResTextColor resource,
        /// while phones get 20 and TextColor; both resource keys must exist in the application
        /// resources for FontColor to resolve.
        /// </summary>
        public int TitleFontSize => Device.Idiom != TargetIdiom.Phone ? 24 : 20;
        public Color FontColor => Device.Idiom != TargetIdiom.Phone
            ? (Color)Application.Current.Resources["HiResTextColor"]
            : (Color)Application.Current.Resources["TextColor"];

        /// <summary>
        /// Set only by the constructor, so it stays 0 when the constructor returns early because no
        /// event is loaded.
        /// </summary>
        private int PollId { get; }
        private string _postedOnMessage;
        public string PostedOnMessage { get { return _postedOnMessage; } set { _postedOnMessage = value; RaisePropertyChange("PostedOnMessage"); } }
        private string _responsesCountMessage;
        public string ResponsesCountMessage { get { return _responsesCountMessage; } set { _responsesCountMessage = value; RaisePropertyChange("ResponsesCountMessage"); } }
        private bool _showSessionTitle;
        public bool ShowSessionTitle { get { return _showSessionTitle; } set { _showSessionTitle = value; RaisePropertyChange("ShowSessionTitle"); } }
        private string _sessionTitle;
        public string SessionTitle { get { return _sessionTitle; } set { _sessionTitle = value; RaisePropertyChange("SessionTitle"); } }
        private string _question;
        public string Question { get { return _question; } set { _question = value; RaisePropertyChange("Question"); } }
        /// <summary>
        /// Option texts with null or empty entries removed; stays null after an early constructor
        /// return, which makes DisplayPollResults draw nothing.
        /// </summary>
        private List<string> PollOptions { get; }

        /// <summary>
        /// Sections are kept across refreshes and updated in place by caption, so the bound
        /// collection is not rebuilt on every tick.
        /// </summary>
        private ObservableCollection<PollResponsesOptionViewModel> _pollResultSummary = new ObservableCollection<PollResponsesOptionViewModel>();
        public ObservableCollection<PollResponsesOptionViewModel> PollResultSummary { get { return _pollResultSummary; } set { _pollResultSummary = value; RaisePropertyChange("PollResultSummary"); } }

        /// <summary>
        /// When true, responses whose text matches none of PollOptions are totalled into an extra
        /// Other section.
        /// </summary>
        private bool HasOtherOption { get; }

        /// <summary>
        /// Latest per-response counts; written only on the main thread after a successful fetch,
        /// and null until then, which keeps DisplayPollResults from drawing.
        /// </summary>
        private List<GuidePollResponseCountModel> PollResponses { get; set; }
        private int ResponsesCount { get; set; }

        private Timer RefreshTimer { get; set; }
        private ResultCodes DataFetchResultCode { get; set; }

        /// <summary>
        /// Leaves PollOptions and PollResponses null, so DisplayPollResults returns without drawing
        /// anything.
        /// </summary>
        public ModeratorPostedPollResponsesViewModel()
        {
        }

        public ModeratorPostedPollResponsesViewModel(ModeratorPostedPollDetailViewModel pollDetail)
        {

            try
            {
                // With no selected event, navigation goes back to the root page and every field
                // keeps its default value.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                PollId = pollDetail.PollId;
                ShowSessionTitle = pollDetail.ShowSessionTitle;
                SessionTitle = pollDetail.SessionTitle;
                Question = pollDetail.Question;
                PostedOnMessage = pollDetail.PostedOnMessage;

                HasOtherOption = pollDetail.IncludeOtherOption;

                PollOptions = pollDetail.PollOptions.Where(m => !string.IsNullOrEmpty(m.ListItemText)).Select(m => m.ListItemText).ToList();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Re-renders the cached counts on the main thread without a network call.
        /// </summary>
        public void Redraw()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DisplayPollResults();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        /// <summary>
        /// GetPollResults returns as soon as its task is queued, so IsLoaded is set and IsBusy
        /// cleared almost at once; the counts appear later through DisplayPollResults.
        /// </summary>
        public void GetData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    IsBusy = true;
                    GetPollResults();

                    // Starts refreshing only if StartTimer already created a timer; otherwise this
                    // is a single fetch.
                    RefreshTimer?.Start();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsLoaded = true;
                    IsBusy = false;
                }
            });
        }

        private void GetPollResults()
        {
            Task.Run(() =>
            {
                try
                {
                    // This call runs synchronously on a background thread, so the UI does not
                    // wait for the request.
                    var result = GuideApiClient.GetPollResponsesCounts(PollId);
                    // With no result or a connection error, the displayed tallies stay as they
                    // were, and the finally block still restarts the timer so the next tick
                    // retries.
                    if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                    {
                        return;
                    }

                    var pollResponses = result.Data;
                    DataFetchResultCode = result.ResultCode;

                    // A non-success code or missing counts also leaves the previous tallies on
                    // screen.
                    if (DataFetchResultCode != Dalladex.Fentevik.Api.Models.ResultCodes.Success || pollResponses?.ResponsesCounts == null)
                    {
                        return;
                    }

                    // Applied on the main thread because DisplayPollResults changes bound
                    // properties and the bound collection.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ResponsesCount = pollResponses.TotalCountOfAllResponses;
                        PollResponses = pollResponses.ResponsesCounts;

                        DisplayPollResults();
                    });
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // Restarting in finally keeps polling alive after errors; after StopTimer,
                    // RefreshTimer is null and nothing restarts.
                    Device.BeginInvokeOnMainThread(() => RefreshTimer?.Start());
                }
            });
        }

        private void DisplayPollResults()
        {
            try
            {
                if (PollOptions == null || PollResponses == null)
                {
                    return;
                }

                // ResponsesCount is the server's total, shown in the message and passed to each
                // section as its denominator, while totalResponses below is the sum of
                // per-response counts and only feeds the Other row.
                ResponsesCountMessage = string.Format(LocalizedResources.strings.ResponsesCount, ResponsesCount.ToString());

                //Initialize if null
                if (PollResultSummary == null)
                {
                    PollResultSummary = new ObservableCollection<PollResponsesOptionViewModel>();
                }
                var totalResponses = GetTotalResponseCount(PollResponses);
                // Each listed option takes the counts whose response text equals it, and those are
                // subtracted from the running total so that only unmatched responses remain.
                foreach (var pollOption in PollOptions)
                {
                    var responseCountOfCurrentOption = GetResponseCountForOption(pollOption, PollResponses);

                    // The section is found by caption, so options with identical text share one
                    // section.
                    var section = PollResultSummary.FirstOrDefault(m => m.Caption == pollOption);
                    if (section == null)
                    {
                        section = new PollResponsesOptionViewModel(pollOption, responseCountOfCurrentOption, ResponsesCount);
                        PollResultSummary.Add(section);
                    }
                    else
                    {
                        section.Update(responseCountOfCurrentOption, ResponsesCount);
                    }

                    totalResponses -= responseCountOfCurrentOption;
                }

                // Example: with options A and B and counts A 3, B 2, "x" 1 and "y" 1, the total is
                // 7 and Other gets 7 - 3 - 2 = 2.
                if (HasOtherOption)
                {
                    var responseCountOfOtherOption = totalResponses;
                    var section = PollResultSummary.FirstOrDefault(m => m.Caption == LocalizedResources.strings.OtherString);
                    if (section == null)
                    {
                        section = new PollResponsesOptionViewModel(LocalizedResources.strings.OtherString, responseCountOfOtherOption, ResponsesCount);
                        PollResultSummary.Add(section);
                    }
                    else
                    {
                        section.Update(responseCountOfOtherOption, ResponsesCount);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns 0 for null, and also when summing throws, after logging the exception.
        /// </summary>
        static int GetTotalResponseCount(List<GuidePollResponseCountModel> responses)
        {
            try
            {
                if (responses == null)
                {
                    return 0;
                }

                return responses.Sum(m => m.ResponseCount);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return 0;
            }
        }

        /// <summary>
        /// Matches with case-sensitive Equals and sums every entry with that text; a null Response
        /// throws, and the exception is logged and counted as 0.
        /// </summary>
        static int GetResponseCountForOption(string option, List<GuidePollResponseCountModel> responses)
        {
            try
            {
                if(string.IsNullOrEmpty(option) || responses == null)
                {
                    return 0;
                }

                return responses
                    .Where(m => m.Response.Equals(option))
                    .Sum(m => m.ResponseCount);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return 0;
            }
        }

        /// <summary>
        /// Replaces any existing timer with a new 5000 ms timer that starts out stopped; GetData or
        /// a finished fetch starts it, and each tick stops it first so it does not fire again while
        /// its fetch runs.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                RefreshTimer?.Close();
                var interval = System.TimeSpan.FromSeconds(5).TotalMilliseconds;

                RefreshTimer = new Timer { Interval = interval };
                RefreshTimer.Elapsed += (sender, args) =>
                {
                    RefreshTimer.Stop();

                    GetPollResults();
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Once the timer is closed and nulled, a fetch still in progress finds no timer to
        /// restart, which ends the polling loop.
        /// </summary>
        public void StopTimer()
        {
            try
            {
                RefreshTimer?.Close();
                RefreshTimer = null;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
