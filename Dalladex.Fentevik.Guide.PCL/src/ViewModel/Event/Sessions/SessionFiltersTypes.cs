/*
 * Two-value filters: all sessions or allowed ones, and all sessions or favorites.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    public enum SessionTypes
    {
        All,
        Allowed
    }

    public enum FavoriteTypes
    {
        All,
        Favorites
    }
}
