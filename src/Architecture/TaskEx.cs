using System.Threading;

namespace Architecture
{
    /// <summary>
    /// Helpers for cancellation sources. A replaced source is cancelled but not disposed, because an
    /// earlier call may still read its token.
    /// </summary>
    public static class TaskEx
    {
        public static CancellationTokenSource Refresh(ref CancellationTokenSource cts)
        {
            cts?.Cancel();
            cts = new CancellationTokenSource();
            return cts;
        }

        public static CancellationTokenSource RefreshAndLinkWithEx(this CancellationTokenSource cts, CancellationToken token)
        {
            cts?.Cancel();
            return CancellationTokenSource.CreateLinkedTokenSource(token);
        }

        public static CancellationTokenSource LinkWithEx(this CancellationToken token, CancellationToken other)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(token, other);
        }

        public static void CancelDisposeEx(this CancellationTokenSource cts)
        {
            cts.Cancel();
            cts.Dispose();
        }

        public static bool IsNullOrCanceled(this CancellationToken token)
        {
            return token.IsCancellationRequested;
        }

        public static bool IsNullOrCanceled(this CancellationTokenSource cts)
        {
            return cts == null || cts.IsCancellationRequested;
        }
    }
}
