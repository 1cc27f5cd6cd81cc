/*
 * Extends the main window with handler fields for received remote objects and releases the Citrex
 * connection when the window closes.
 */
using peldedex.WelvirelUsbProtocol;
using peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using SelnoRel.Device;
using System;
using System.Windows;

namespace SelnoRel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These are public delegate fields rather than events, so any code holding the window can
        /// invoke or replace them.
        /// </summary>
        public EventHandler<TriggerSettingsRemoteObject>? TriggerSettingsRemoteObjectReceiveEvent;

        public EventHandler<DeviceSettingsRemoteObject>? DeviceSettingsRemoteObjectReceiveEvent;

        public EventHandler<MeasurementSettingsRemoteObject>? MeasurementSettingsRemoteObjectReceiveEvent;

        public EventHandler<DeviceConfigRemoteObject>? DeviceConfigRemoteObjectReceiveEvent;

        public EventHandler<TriggerConfigRemoteObject>? TriggerConfigRemoteObjectReceiveEvent;

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Runs after base.OnClosing, and runs even if a Closing handler set e.Cancel, since
            // the flag is not read.
            CitrexConnection.Disconnect();
        }
    }
}
