namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Class App Properties Helper.
    /// </summary>
    public static class AppPropertiesHelper
    {
        /// <summary>
        /// Stores the enable custom branding flag.
        /// Set this to true and correctly fill CustomBrandingCustomerId for custom branding.
        /// </summary>
        public const bool EnableCustomBranding = false;

        /// <summary>
        /// Stores the custom branding customer id.
        /// </summary>
        public const int CustomBrandingCustomerId = 0;

        /// <summary>
        /// Stores the app name.
        /// Use in streaming mode.
        /// </summary>
        public const string AppName = "Fentevik Guide";

        /// <summary>
        /// Value to define if the    EventSearch is enabled or not
        /// </summary>
        public const bool EnableEventSearch = true;

        /// <summary>
        /// Value to define default language id
        /// </summary>
        public const string DefaultLanguageId = "en-US";
    }
}
