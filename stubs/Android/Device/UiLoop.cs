// Stands in for the Android main thread (the looper): one thread that runs posted work in order,
// with a SynchronizationContext so that awaits in UI code come back to it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidStandIn
{
    internal sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public UiLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "Android UI" };
        }

        /// <summary>The loop of the app that runs now.</summary>
        public static UiLoop Current { get; private set; }

        /// <summary>Runs on the loop each time its queue runs empty.</summary>
        public Action Drained { get; set; }

        public bool IsUiThread => Thread.CurrentThread == _thread;

        /// <summary>True once no work has been queued or run for the given time.</summary>
        public bool IsIdleFor(TimeSpan time) => _queue.Count == 0 && DateTime.UtcNow - _lastRun > time;

        private DateTime _lastRun = DateTime.UtcNow;

        public void Start()
        {
            Current = this;
            _thread.Start();
        }

        /// <summary>Queues work; work posted after the loop stopped is dropped, as on a finished app.</summary>
        public void Post(Action action) => TryPost(action);

        private bool TryPost(Action action)
        {
            try
            {
                _queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the work on the loop and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }

            Exception error = null;
            using var done = new ManualResetEventSlim();
            var posted = TryPost(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!posted) throw new InvalidOperationException("The app has stopped.");
            while (!done.Wait(100))
            {
                if (!_thread.IsAlive) throw new InvalidOperationException("The app has stopped.");
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Ends the loop once the work queued so far has run.</summary>
        public void Stop()
        {
            _queue.CompleteAdding();
            if (!IsUiThread) _thread.Join(5000);
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Execute(action);
                if (_queue.Count == 0 && Drained != null) Execute(Drained);
                _lastRun = DateTime.UtcNow;
            }
        }

        /// <summary>An exception that escapes the app's code is printed; the loop goes on.</summary>
        private static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[crash] {e}");
            }
        }
    }
}
