// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanner: instead of the camera, Scan waits for the code that the screen's `scan CODE` delivers.
using System;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        private static readonly object Gate = new object();
        private static TaskCompletionSource<Result> _waiting;
        private TaskCompletionSource<Result> _own;

        public string CancelButtonText { get; set; }

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public Task<Result> Scan()
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Gate)
            {
                // Only one scanner view is open at a time; a new one closes the last as cancelled.
                _waiting?.TrySetResult(null);
                _waiting = _own = scan;
            }
            Console.Out.WriteLine("[scanner] waiting for a badge code (type: scan CODE)");
            return scan.Task;
        }

        /// <summary>Closes this scanner's open scan; Scan then returns null, as when the user backs out.</summary>
        public void Cancel()
        {
            TaskCompletionSource<Result> scan;
            lock (Gate)
            {
                scan = _own;
                _own = null;
                if (_waiting == scan) _waiting = null;
            }
            scan?.TrySetResult(null);
        }

        /// <summary>Completes the scan that is waiting with the code read from the badge; false when none waits.</summary>
        public static bool DeliverScan(string code)
        {
            TaskCompletionSource<Result> scan;
            lock (Gate)
            {
                scan = _waiting;
                _waiting = null;
            }
            return scan != null && scan.TrySetResult(new Result(code, null, new ResultPoint[0], BarcodeFormat.QR_CODE));
        }
    }
}
