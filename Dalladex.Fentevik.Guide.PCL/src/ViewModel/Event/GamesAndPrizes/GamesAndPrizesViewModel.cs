/*
 * Loads the game scores for the selected event and exposes the description, the score rows and a
 * message shown in place of the list. GetData runs the API call on a worker and carries the result
 * code and data out through captured locals. Description and GameScoreList are replaced only on
 * success. The constructor wires RefreshCommand to the same method.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.GamesAndPrizes
{
    /// <summary>
    /// The games leaderboard of the selected event: the organiser's description of the games and
    /// prizes, then the scores in rank order.
    /// </summary>
    public class GamesAndPrizesViewModel : BaseViewModel
    {
        private string _description;
        private string _displayMessage;
        private ObservableCollection<GameScoreListItemViewModel> _gameScoreList = new ObservableCollection<GameScoreListItemViewModel>();

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string DisplayMessage
        {
            get => _displayMessage;
            set => SetProperty(ref _displayMessage, value);
        }

        public ObservableCollection<GameScoreListItemViewModel> GameScoreList
        {
            get => _gameScoreList;
            set => SetProperty(ref _gameScoreList, value);
        }

        public Command RefreshCommand { get; set; }

        public GamesAndPrizesViewModel()
        {
            // With no event loaded, the app goes to the root page and RefreshCommand stays null.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            RefreshCommand = new Command(async () => await GetData());
        }

        public async Task GetData()
        {
            try
            {
                IsBusy = true;
                // Cleared on each run, so a sign-in message from an earlier attempt does not
                // linger after the user signs in.
                DisplayMessage = null;

                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    DisplayMessage = strings.LogInRequiredForFeatureMessage;
                    return;
                }

                // Both locals are set inside the worker lambda. A null API result becomes
                // GeneralError, so the check below treats it as a failure.
                ResultCodes? dataFetchResultCode = null;
                GamesAndPrizesListModel gamesAndPrizes = null;
                await Task.Run(() =>
                {
                    var apiResult = GuideApiClient.GetGameScores();
                    if (apiResult == null)
                    {
                        dataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    dataFetchResultCode = apiResult.ResultCode;
                    gamesAndPrizes = apiResult.Data;
                });

                // On failure the previous description and scores stay on screen, and IsLoaded is
                // left unchanged.
                if (dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                    return;
                }

                Description = gamesAndPrizes?.Description;
                // Both reads are null-guarded, so a success result without data does not throw
                // here.
                GameScoreList = ConvertModelHelper.ConvertApiGameScoresToViewModels(gamesAndPrizes?.Scores);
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
    }
}
