/*
 * Code-behind for the main window. It declares five public delegate fields, each carrying one
 * remote-object type: three PF300Pro settings objects and two Citrex config objects. Its OnClosing
 * override only defers to the base class.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelnoRel
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These are public fields, not events, so any code holding the window can assign or invoke
        /// them directly; each is null until assigned.
        /// </summary>
        public System.EventHandler<peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject> TriggerSettingsRemoteObjectReceiveEvent;
        public System.EventHandler<peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject> DeviceSettingsRemoteObjectReceiveEvent;
        public System.EventHandler<peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.MeasurementSettingsRemoteObject> MeasurementSettingsRemoteObjectReceiveEvent;
        public System.EventHandler<peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject> DeviceConfigRemoteObjectReceiveEvent;
        public System.EventHandler<peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject> TriggerConfigRemoteObjectReceiveEvent;


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Calling the base method keeps the Closing event raised, so its handlers can still
            // cancel the close through e.
            base.OnClosing(e);
        }
    }
}
