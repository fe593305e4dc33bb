/*
 * Runs a callback once after a fixed delay on the Xamarin.Forms device timer and lets Stop cancel
 * runs not yet fired. Start captures the current CancellationTokenSource; Stop swaps in a fresh
 * one and cancels the old, so each earlier Start is cancelled while a later Start fires normally.
 */
using System;
using System.Threading;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public class StoppableTimer
    {
        private readonly TimeSpan _timespan;
        private readonly Action _callback;
        private CancellationTokenSource _cancellationTokenSource;

        public StoppableTimer(TimeSpan timespan, Action callback)
        {
            _timespan = timespan;
            _callback = callback;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Start()
        {
            try
            {
                var cancellationTokenSource = _cancellationTokenSource; // Store it locally so we are sure to call Stop on the right CancellationTokenSource
                Device.StartTimer(_timespan,
                    () =>
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                            return false;

                        _callback.Invoke();

                        // Returning false tells Device.StartTimer not to schedule another tick, so
                        // each Start yields at most one callback.
                        return false; // or true for periodic behavior
                    });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void Stop()
        {
            try
            {
                // Exchange replaces the field and returns the old source in one atomic step, and
                // only that old source is cancelled.
                Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource()).Cancel();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
