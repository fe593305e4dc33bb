/*
 * Joins a string list into one comma-separated line, optionally truncated with an ellipsis.
 */
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Guide.PCL.Helpers.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Converts a list of string to a single string of comma separated values
        /// </summary>
        public static string ToCsv(this List<string> stringList, bool addSpaces = false, int maxCharacters = 0)
        {
            try
            {
                // The separator is "," or ", ", because appending null adds nothing.
                var csv = stringList == null ? null : string.Join("," + (addSpaces ? " " : null), stringList);

                // A null list, an empty list or a single empty item gives null, not "".
                if (string.IsNullOrEmpty(csv))
                    return null;

                // A maxCharacters of zero or less means no limit.
                if (maxCharacters <= 0 || csv.Length <= maxCharacters)
                    return csv;

                // ["ab","cd"] with spaces is "ab, cd". With maxCharacters 4 it becomes "ab, ...",
                // three characters over the limit.
                return csv.Substring(0, maxCharacters) + "...";
            }
            catch (Exception x)
            {
                x.LogException();
                return null;
            }
        }
    }
}
