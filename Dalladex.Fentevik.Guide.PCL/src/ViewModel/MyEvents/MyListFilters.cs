namespace Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents
{
    /// <summary>
    /// Enumeration defines user favorites event types.
    /// </summary>
    public enum MyListFilters
    {
        /// <summary>
        /// Stores the my list type used to show all favorite events for the user.
        /// </summary>
        MyList,

        /// <summary>
        /// Stores the all type used to show all events for the account.
        /// </summary>
        All
    }
}
