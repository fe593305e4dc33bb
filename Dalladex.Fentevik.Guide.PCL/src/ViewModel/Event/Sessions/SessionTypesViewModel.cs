using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// One choice in the agenda's filter popup: a session type (all or allowed sessions) or a
    /// favourite type (all or favourites), with the title shown on its tile.
    /// </summary>
    public class SessionTypesViewModel : BaseViewModel
    {
        private bool _isSelected;

        public string Title { get; set; }

        public SessionTypes SessionType { get; set; }

        public FavoriteTypes FavoriteType { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
