/*
 * Chooses whether a dashboard header is shown as text or as an image.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public enum GuideAppDashboardHeaderDisplayFormat
    {
        Text = 0,
        Image = 1
    }
}
