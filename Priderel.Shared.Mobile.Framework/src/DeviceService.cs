/*
 * Posts actions to the current application's dispatcher through an injectable interface.
 */
using System;
using Microsoft.Maui.Controls;


namespace Priderel.Shared.Mobile.Framework
{
    public interface IDeviceService
    {

        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            // Application.Current must already exist when this runs.
            Application.Current.Dispatcher.Dispatch(action);
        }
    }
}
