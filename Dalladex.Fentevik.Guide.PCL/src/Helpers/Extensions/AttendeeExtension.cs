/*
 * Joins an attendee's first and last names into one display string.
 */
using System;

using Dalladex.Fentevik.Api.Models.Guide;

namespace Dalladex.Fentevik.Guide.PCL.Helpers.Extensions
{
    public static class AttendeeExtension
    {
        /// <summary>
        ///     Get concatenated attendee full name
        /// </summary>
        /// <param name="attendeeModel"></param>
        /// <returns></returns>
        public static string GetFullName(this AttendeeModel attendeeModel)
        {
            try
            {
                // Trim removes the joining space when one part is missing, so a first name alone
                // comes back without a trailing space. Both names null give an empty string, while
                // a null model gives null.
                return attendeeModel == null
                    ? null
                    : (attendeeModel.FirstName + " " + attendeeModel.LastName).Trim();
            }
            catch (Exception x)
            {
                x.LogException();
                // Logged failures also give null.
                return null;
            }
        }
    }
}
