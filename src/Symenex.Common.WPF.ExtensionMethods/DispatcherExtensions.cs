using System.Windows.Threading;

namespace Symenex.Common.WPF.ExtensionMethods
{
    /// <summary>
    /// CLASS: DispatcherExtensions
    /// </summary>
    public static class DispatcherExtensions
    {
        /// <summary>
        /// FUNCTION: DoEvents
        /// USAGE: Lets the dispatcher run what is queued at background priority and above before going on. Nothing to do without a dispatcher.
        /// </summary>
        public static void DoEvents(this Dispatcher dispatcher)
        {
            if (dispatcher == null || !dispatcher.CheckAccess())
            {
                return;
            }
            DispatcherFrame frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate (object f)
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
