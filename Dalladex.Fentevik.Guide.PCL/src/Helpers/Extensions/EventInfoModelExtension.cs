using System;

using Dalladex.Fentevik.Api.Models.Guide;

using LocalizedResources = Dalladex.Fentevik.Guide.PCL.LocalizedResources;

namespace Dalladex.Fentevik.Guide.PCL.Helpers.Extensions
{
    /// <summary>
    /// Each display name falls back to the localized default when the event's custom value is null
    /// or empty. A whitespace-only custom value is not replaced and is returned as is.
    /// </summary>
    public static class EventInfoModelExtension
    {
        /// <summary>
        ///     Get the Speakers display name if one is provided, otherwise default to 'Speakers'
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public static string GetSpeakersDisplayNameOrDefault(this EventInfoModel eventInfo)
        {
            try
            {
                // A null eventInfo also falls back to the default through ?.
                string customSpeakersDisplayName = eventInfo?.SpeakersDisplayName;
                return string.IsNullOrEmpty(customSpeakersDisplayName) ? LocalizedResources.strings.Speakers : customSpeakersDisplayName;
            }
            catch (Exception x)
            {
                x.LogException();
                // If even the resource lookup throws, this default throws again and the exception
                // leaves the method.
                return LocalizedResources.strings.Speakers;
            }
        }

        /// <summary>
        ///     Get the Exhibitors display name if one is provided, otherwise default to 'Exhibitors'
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public static string GetExhibitorsDisplayNameOrDefault(this EventInfoModel eventInfo)
        {
            try
            {
                string customExhibitorsDisplayName = eventInfo?.ExhibitorsDisplayName;
                return string.IsNullOrEmpty(customExhibitorsDisplayName) ? LocalizedResources.strings.Exhibitors : customExhibitorsDisplayName;
            }
            catch (Exception x)
            {
                x.LogException();
                return LocalizedResources.strings.Exhibitors;
            }
        }

        /// <summary>
        ///     Get the Agenda display name if one is provided, otherwise default to 'Agenda'
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public static string GetAgendaDisplayNameOrDefault(this EventInfoModel eventInfo)
        {
            try
            {
                string customAgendaDisplayName = eventInfo?.AgendaDisplayName;
                return string.IsNullOrEmpty(customAgendaDisplayName) ? LocalizedResources.strings.Agenda : customAgendaDisplayName;
            }
            catch (Exception x)
            {
                x.LogException();
                return LocalizedResources.strings.Agenda;
            }
        }

        /// <summary>
        ///     Get the Sponsors display name if one is provided, otherwise default to 'Sponsors'
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        public static string GetSponsorDisplayNameOrDefault(this EventInfoModel eventInfo)
        {
            try
            {
                string customSponsorDisplayName = eventInfo?.SponsorsDisplayName;
                return string.IsNullOrEmpty(customSponsorDisplayName) ? LocalizedResources.strings.Sponsors : customSponsorDisplayName;
            }
            catch (Exception x)
            {
                x.LogException();
                return LocalizedResources.strings.Sponsors;
            }
        }
    }
}
