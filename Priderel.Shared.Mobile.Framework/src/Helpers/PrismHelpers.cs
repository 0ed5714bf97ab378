using System;
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.Helpers
{
    public static class PrismHelpers
    {
        /// <summary>
        /// Runs the action on the UI thread: at once when called there, otherwise queued on the
        /// app's dispatcher.
        /// </summary>
        public static void ThreadSafeInvoke(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.IsDispatchRequired)
                dispatcher.Dispatch(action);
            else
                action();
        }
    }
}
