namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Class Single Checkbox Helper.
    /// </summary>
    public static class SingleCheckboxHelper
    {
        /// <summary>
        /// Stores the yes response value.
        /// </summary>
        public const string YesResponseValue = "Yes";

        /// <summary>
        /// Stores the no response value.
        /// </summary>
        public const string NoResponseValue = "No";
    }
}
