// Stand-in helper: the IAsyncResult that the GamerServices and Storage stand-ins hand back.
// Their work is done at once, so the result is already complete when it is returned.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal class CompletedAsyncResult : IAsyncResult
    {
        public CompletedAsyncResult(object result, AsyncCallback callback, object state)
        {
            Result = result;
            AsyncState = state;
            if (callback != null)
                callback(this);
        }

        public object Result { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
