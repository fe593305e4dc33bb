/*
 * Splits a platform locale tag into a language part and a region part. Underscores are first
 * turned into dashes, so both separators are handled alike.
 */
using System;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// A platform locale tag split into its parts: "pt-BR" (or "pt_BR") gives LanguageCode "pt"
    /// and LocaleCode "BR".
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            // Null or empty input is rejected here, so every instance has a non-empty
            // PlatformString.
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected a culture identifier", nameof(platformCultureString));
            }

            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            // The split happens only at the first dash and needs at least one character before it.
            // "pt-BR" gives index 2, so LanguageCode is "pt" and LocaleCode is "BR". "zh-Hant-TW"
            // gives "zh" and "Hant-TW". "-BR" gives index 0 and falls to the else branch.
            if (dashIndex > 0)
            {
                LanguageCode = PlatformString.Substring(0, dashIndex);
                LocaleCode = PlatformString.Substring(dashIndex + 1);
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = string.Empty;
            }
        }

        public string PlatformString { get; }

        public string LanguageCode { get; }

        public string LocaleCode { get; }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
