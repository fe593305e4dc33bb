using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.GamesAndPrizes
{
    /// <summary>
    /// One row of the games leaderboard, copied from the API score item.
    /// </summary>
    public class GameScoreListItemViewModel
    {
        public int Rank { get; set; }
        public string Name { get; set; }
        public string PhotoUri { get; set; }
        public int Score { get; set; }
        public bool IsCurrentUser { get; set; }

        /// <summary>
        /// Rank and name on one line, e.g. "1. Ann Lee".
        /// </summary>
        public string RankAndName => $"{Rank}. {Name}";

        public GameScoreListItemViewModel()
        {
        }

        /// <summary>
        /// A null model leaves every field at its default.
        /// </summary>
        public GameScoreListItemViewModel(GameScoresListItemModel apiScore)
        {
            try
            {
                if (apiScore == null) return;

                Rank = apiScore.Rank;
                Name = apiScore.Name;
                PhotoUri = apiScore.PhotoUri;
                Score = apiScore.Score;
                IsCurrentUser = apiScore.IsCurrentUser;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
