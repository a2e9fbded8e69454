/*
 * Lets the current dispatcher handle its pending work synchronously: a background-priority
 * callback is queued that ends a nested dispatcher frame, so PushFrame returns once the
 * higher-priority items ahead of it have run.
 */
using System;
using System.Security.Permissions;
using System.Windows.Threading;

namespace Home.Common.SplashScreen
{
    public static class DispatcherHelper
    {
        [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background priority is below input and render priorities, so those items run before
            // ExitFrames stops the frame.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            try
            {
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException)
            {
            }
        }

        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
