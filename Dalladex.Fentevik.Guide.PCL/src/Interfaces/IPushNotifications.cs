/*
 * Contract for registering for push notifications and unregistering by token, each asynchronously
 * returning a boolean.
 */
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.Interfaces
{
    public interface IPushNotifications
    {
        Task<bool> RegisterForPushNotificationsAsync();

        Task<bool> UnregisterFromPushNotificationsAsync(string token);
    }
}
