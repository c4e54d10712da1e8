/*
 * Runs fn on the caller's dispatcher after msec milliseconds: a background task sleeps, then
 * queues fn through the captured dispatcher without waiting.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;

namespace CalraRa.Utils
{
    public static class AsyncUtils
    {
        public static void DelayCall(int msec, Action fn)
        {
            var d = Dispatcher.CurrentDispatcher;
            new System.Threading.Tasks.Task(() =>
            {
                Thread.Sleep(msec);
                d.BeginInvoke(fn);
            }).Start();
        }
    }
}
