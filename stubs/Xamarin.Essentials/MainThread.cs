// Stand-in for Xamarin.Essentials' MainThread: runs work on the UI thread through Xamarin.Forms' Device, at once when already on it.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        private static bool IsMainThread => !Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            IsMainThread ? funcTask() : Device.InvokeOnMainThreadAsync(funcTask);
    }
}
