/*
 * Connects to two kinds of USB device, held in m_pf300Pro and m_citrex, shows their live data and
 * settings, and sends edited settings back to them. Incoming packets are stored in m_content,
 * which is the window's DataContext, and all-data packets start a check that either forwards
 * settings blocks already received through the public receive delegates or asks the device for
 * them. Receive handlers and PropertyChanged callbacks both end in the Set... methods, which copy
 * a block into m_content and the named controls on the UI thread. The save handlers match control
 * values to enum names and call Send methods, raising m_activeSaving so device echoes do not
 * overwrite the form meanwhile.
 */
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using SelnoRel.Device;
using System;
using System.Linq;
using peldedex.WelvirelUsbProtocol;
using System.Diagnostics.CodeAnalysis;
using WelvirelUsbProtocol.Citrex;
using WelvirelUsbProtocol.PF300Pro;
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using peldedex.WelvirelUsbProtocol.Device;
using CitrexDeviceConfigRemoteObject = peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject;
using CitrexTriggerConfigRemoteObject = peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject;

namespace SelnoRel
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Event handler for receiving device settings remote object events.
        /// </summary>
        public EventHandler<DeviceSettingsRemoteObject> DeviceSettingsRemoteObjectReceiveEvent;

        /// <summary>
        /// Event handler for receiving measurement settings remote object events.
        /// </summary>
        public EventHandler<MeasurementSettingsRemoteObject> MeasurementSettingsRemoteObjectReceiveEvent;

        /// <summary>
        /// Event handler for receiving trigger settings remote object events.
        /// </summary>
        public EventHandler<TriggerSettingsRemoteObject> TriggerSettingsRemoteObjectReceiveEvent;

        /// <summary>
        /// Event handler for receiving Citrex device config remote object events.
        /// </summary>
        public EventHandler<CitrexDeviceConfigRemoteObject> DeviceConfigRemoteObjectReceiveEvent;

        /// <summary>
        /// Event handler for receiving Citrex trigger config remote object events.
        /// </summary>
        public EventHandler<CitrexTriggerConfigRemoteObject> TriggerConfigRemoteObjectReceiveEvent;

        /// <summary>
        /// A instance of the PF300Pro class to access the device.
        /// </summary>
        private FlowAnalyserPro? m_pf300Pro;

        /// <summary>
        /// A instance of the Citrex class  to access the device.
        /// </summary>
        private peldedex.WelvirelUsbProtocol.Citrex? m_citrex;

        /// <summary>
        /// Flag for the first received device settings.
        /// </summary>
        private bool m_SettingsReceived;

        /// <summary>
        /// Class including all received device settings.
        /// </summary>
        private DeviceSettings? m_content;

        /// <summary>
        /// Flag for saving device settings.
        /// </summary>
        private bool m_activeSaving;

        /// <summary>
        /// The constructor for the MainWindow object.
        /// </summary>
        public MainWindow()
        {            
            // Hooked before InitializeComponent so that exceptions thrown while the XAML loads,
            // and any later exception nothing catches, reach CurrentDomain_UnhandledException,
            // which shows the message and ends the process.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Init the window objects.
            InitializeComponent();

            // First initialize the debugging, to get debugging information.
            DebugOutput.DebugLevel = DebugLevel.LOG_DEBUG;
            DebugOutput.SetDebugOutput();
              
            // Define initial object of class DeviceSettings.
            m_content = new DeviceSettings();
            // WPF bindings in the window resolve against this object. It is the only
            // DeviceSettings instance ever assigned to m_content, and every handler below writes
            // into it, so bound controls see the data the devices send.
            DataContext = m_content;

            // Init the device settings register flag.
            m_SettingsReceived = false;

            // Check tab status
            try
            {
                // Both named elements are made visible and the first item of Devices is selected,
                // whether or not a device is connected yet.
                PF300Pro.Visibility = Visibility.Visible;
                Citrex_H5.Visibility = Visibility.Visible;
                Devices.SelectedIndex = 0;

                // Register the event handlers.
                DeviceConfigRemoteObjectReceiveEvent += OnDeviceConfigRemoteObjectReceiveEvent;
                // The five receive delegates are raised only by CheckSettingsReceived and
                // CheckCitrexSettingsReceived, with this window as sender; registering them here
                // means they already have targets when the first packet arrives.
                TriggerConfigRemoteObjectReceiveEvent += OnTriggerConfigRemoteObjectReceiveEvent;

                TriggerSettingsRemoteObjectReceiveEvent += OnTriggerSettingsRemoteObjectReceiveEvent;
                DeviceSettingsRemoteObjectReceiveEvent += OnDeviceSettingsRemoteObjectReceiveEvent;
                MeasurementSettingsRemoteObjectReceiveEvent += OnMeasurementSettingsRemoteObjectReceiveEvent;
            }
            catch (Exception ex)
            {
                // No device object exists yet on this path, so Disconnect only resets
                // m_SettingsReceived and calls the static Disconnect of both connection classes.
                Debug.WriteLine(ex.Message);
                MessageBox.Show(
                $"Error: Lost connection: {ex.Message}", "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK);
                // new() becomes a RoutedEventArgs, taken from Disconnect's parameter type.
                Disconnect(this, new());
            }
        }

        /// <summary>
        /// Overridden event window closing event handler to release resources.
        /// </summary>
        /// <param name="e">The window closing event arguments.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Unregister the event handlers.
            TriggerSettingsRemoteObjectReceiveEvent -= OnTriggerSettingsRemoteObjectReceiveEvent;
            // Unhooking the receive delegates first keeps the check methods, which packets may
            // still trigger, from filling controls of a closing window.
            DeviceSettingsRemoteObjectReceiveEvent -= OnDeviceSettingsRemoteObjectReceiveEvent;
            MeasurementSettingsRemoteObjectReceiveEvent -= OnMeasurementSettingsRemoteObjectReceiveEvent;
            DeviceConfigRemoteObjectReceiveEvent -= OnDeviceConfigRemoteObjectReceiveEvent;
            TriggerConfigRemoteObjectReceiveEvent -= OnTriggerConfigRemoteObjectReceiveEvent;

            // Reset the device settings register flag.
            m_SettingsReceived = false;

            // Return if neither FlowAnalyserPRO nor Citrex object available.
            if (m_pf300Pro == null && m_citrex == null)
            {
                // With no device object ever created there is nothing to release. Shutdown asks
                // WPF to stop, and Environment.Exit(0) then ends the process at once with exit
                // code 0.
                Application.Current.Shutdown();
                Environment.Exit(0);
                return;
            }

            // Save the user settings, stop and close the USB communication with
            // the FlowAnalyserPRO or Citrix device.
            if (m_pf300Pro != null)
            {
                // These seven removals match the seven subscriptions made in Connect one for one,
                // so no callback from m_pf300Pro reaches this window after this point.
                m_pf300Pro.ExceptionOccurred -= Device_ExceptionOccurred;
                m_pf300Pro.ValuesAllDataRemoteObject.AllDataHandler -= HandlePF300ProAllData;
                m_pf300Pro.ValuesFastDataRemoteObject.FastDataHandler -= HandlePF300ProFastData;
                m_pf300Pro.ValuesIrmaDataRemoteObject.IrmaDataHandler -= HandlePF300ProIrmaData;
                m_pf300Pro.MeasurementSettingsRemoteObject.PropertyChanged -= MeasurementSettingsRemoteObject_PropertyChanged;
                m_pf300Pro.DeviceSettingsRemoteObject.PropertyChanged -= DeviceSettingsRemoteObject_PropertyChanged;
                m_pf300Pro.TriggerSettingsRemoteObject.PropertyChanged -= TriggerSettingsRemoteObject_PropertyChanged;

                // Only a device that still reports IsConnected is told to disconnect; after a
                // device error Disconnect may already have closed the connection through
                // Pf300ProConnection.
                if (m_pf300Pro.IsConnected)
                {
                    // Close the USB connection.
                    m_pf300Pro.Disconnect();
                }
            }
            // After the m_pf300Pro part, a missing m_citrex means the process can end here;
            // otherwise its handlers are detached first.
            if (m_citrex == null)
            {
                Application.Current.Shutdown();
                Environment.Exit(0);
                return;
            }
            
            // These five removals match the subscriptions made in ConnectCitrex one for one.
            m_citrex.ExceptionOccurred -= Device_ExceptionOccurred;
            m_citrex.ValuesAllDataRemoteObject.AllDataHandler -= HandleCitrexAllData;
            m_citrex.ValuesFastDataRemoteObject.FastDataHandler -= HandleCitrexFastData;
            m_citrex.DeviceConfigRemoteObject.PropertyChanged -= OnDeviceConfigRemoteObject_PropertyChanged;
            m_citrex.TriggerConfigRemoteObject.PropertyChanged -= TriggerConfigRemoteObject_PropertyChanged;
            if (m_citrex.IsConnected)
            {
                // Close the USB connection.
                m_citrex.Disconnect();
            }
            // Every path through this method ends in Environment.Exit with code 0 right after
            // Shutdown; e.Cancel is never set and base.OnClosing is never called, so a close
            // cannot be cancelled.
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// Event handler for receiving FlowAnalyserPRO all data.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="eventData">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void HandlePF300ProAllData(object? _, PF300ProAllData? eventData)
        {
            // Null packets are dropped. Each non-null packet first runs CheckSettingsReceived,
            // which sends device and measurement setting requests on every call, and only then
            // replaces the packet held in m_content.
            if (eventData != null)
            {
                CheckSettingsReceived();
                // m_content is assigned only in the constructor, so the null-forgiving operator
                // holds for the window's lifetime.
                m_content!.Pf300ProSettings.PF300ProAllData = eventData;
            }
        }

        /// <summary>
        /// Event handler for receiving Citrex all data.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="allData">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void HandleCitrexAllData(object? _, CitrexAllData? allData)
        {
            if (allData != null)
            {
                // Unlike fast data, each all-data packet also drives the one-time settings check
                // for m_citrex, so its settings form is filled once that device starts sending
                // all-data packets.
                CheckCitrexSettingsReceived();
                m_content!.CitrexSettings.CitrexAllData = allData;
            }
        }

        /// <summary>
        /// Event handler for receiving FlowAnalyserPRO fast data.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="eventData">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void HandlePF300ProFastData(object? _, PF300ProFastData? eventData)
        {
            if (eventData != null)
            {
                // Fast packets only replace the stored object; they never start a settings check,
                // so the settings form depends on all-data packets or PropertyChanged callbacks.
                m_content!.Pf300ProSettings.PF300ProFastData = eventData;
            }
        }

        /// <summary>
        /// Event handler for receiving FlowAnalyserPRO irma data.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="irmaData">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void HandlePF300ProIrmaData(object? _, PF300ProIrmaData? irmaData)
        {
            if (irmaData != null)
            {
                // Irma packets are stored the same way as fast packets, without a settings check.
                m_content!.Pf300ProSettings.PF300ProIrmaData = irmaData;
            }
        }

        /// <summary>
        /// Event handler for receiving Citrex fast data.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="fastData">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void HandleCitrexFastData(object? _, CitrexFastData? fastData)
        {
            if (fastData != null)
            {
                // Same as the fast-data handler of m_pf300Pro: the packet replaces the stored one
                // and nothing else runs.
                m_content!.CitrexSettings.CitrexFastData = fastData;
            }
        }
        
        /// <summary>
        /// Runs for any exception nothing else caught. ExceptionObject is typed object and need not
        /// be an Exception, so the as-cast can give null, the message then becomes null and the box
        /// text ends after the colon.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs ex)
        {
            Debug.WriteLine((ex.ExceptionObject as Exception)?.Message);
            // MessageBox.Show blocks until OK is pressed, so the process stays alive until the
            // user has seen the message.
            MessageBox.Show(
                $"Error: Lost connection: {(ex.ExceptionObject as Exception)?.Message}", "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK);
            // Shutdown asks WPF to stop, and Environment.Exit(0) then ends the process without
            // waiting for it.
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// Event which displays the error message and disconnects the devices.
        /// </summary>
        /// <param name="_"> The object that sends the event.</param>
        /// <param name="ex"> Exception Information</param>
        private void Device_ExceptionOccurred(object? _, Exception ex)
        {
            // Receives ExceptionOccurred from either device object. After the blocking message,
            // Disconnect closes both connection classes and clears m_SettingsReceived, whichever
            // device reported the error; m_pf300Pro and m_citrex keep their objects, so OnClosing
            // still unhooks them later.
            Debug.WriteLine(ex.Message);
            MessageBox.Show(
                $"Error: Lost connection: {ex.Message}", "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK);
            Disconnect(this, new());
        }

        /// <summary>
        /// Target of MeasurementSettingsRemoteObjectReceiveEvent. Like the other four receive
        /// handlers below, it drops null objects and anything arriving while a save holds
        /// m_activeSaving, then passes the object to the matching Set method.
        /// </summary>
        private void OnMeasurementSettingsRemoteObjectReceiveEvent(object? _, MeasurementSettingsRemoteObject? measurementSettingsRemoteObject)
        {
            // Avoid processing if the event was triggered by the GUI.
            if (measurementSettingsRemoteObject != null && !m_activeSaving)
            {
                // SetMeasurementSettingsRemoteObject stores the object and fills the measurement
                // controls on the UI thread.
                SetMeasurementSettingsRemoteObject(measurementSettingsRemoteObject);
            }
        }

        /// <summary>
        /// Event handler for device settings remote object received events.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="deviceSettingsRemoteObject"> device setting remote object which is received</param>
        private void OnDeviceSettingsRemoteObjectReceiveEvent(object? _, DeviceSettingsRemoteObject? deviceSettingsRemoteObject)
        {
            // Avoid processing if the event was triggered by the GUI.
            if (deviceSettingsRemoteObject != null && !m_activeSaving)
            {
                // Goes to the SetDeviceSettings overload taking a remote object, not to the save
                // handler of the same name.
                SetDeviceSettings(deviceSettingsRemoteObject);
            }
        }

        /// <summary>
        /// Target of TriggerSettingsRemoteObjectReceiveEvent; SetTriggerSource can only show values
        /// once measurement settings are stored too, since it reads the trigger mode from them.
        /// </summary>
        private void OnTriggerSettingsRemoteObjectReceiveEvent(object? _, TriggerSettingsRemoteObject? triggerSettingsRemoteObject)
        {
            // Avoid processing if the event was triggered by the GUI.
            if (triggerSettingsRemoteObject != null && !m_activeSaving)
            {
                // SetTriggerSource stores the block even if it cannot show it yet.
                SetTriggerSource(triggerSettingsRemoteObject);
            }
        }

        /// <summary>
        /// Target of DeviceConfigRemoteObjectReceiveEvent, raised by CheckCitrexSettingsReceived
        /// once the device config of m_citrex reports SettingsReceived.
        /// </summary>
        private void OnDeviceConfigRemoteObjectReceiveEvent(object? _, CitrexDeviceConfigRemoteObject? deviceConfigRemoteObject)
        {
            // Avoid processing if the event was triggered by the GUI.
            if (deviceConfigRemoteObject != null && !m_activeSaving)
            {
                // Besides filling the controls, storing this object is what lets
                // SetCitrexTriggerSource find the trigger mode.
                SetDeviceConfigRemoteObject(deviceConfigRemoteObject);
            }
        }

        /// <summary>
        /// Target of TriggerConfigRemoteObjectReceiveEvent, raised by CheckCitrexSettingsReceived.
        /// </summary>
        private void OnTriggerConfigRemoteObjectReceiveEvent(object? _, CitrexTriggerConfigRemoteObject? triggerConfigRemoteObject)
        {
            // Avoid processing if the event was triggered by the GUI.
            if (triggerConfigRemoteObject != null && !m_activeSaving)
            {
                // SetCitrexTriggerSource stores the block and shows it only once the device config
                // is also stored.
                SetCitrexTriggerSource(triggerConfigRemoteObject);
            }
        }

        /// <summary>
        /// Stores the received object in m_content before touching controls, so the lambda reads
        /// back the same object. Dispatcher.Invoke runs the lambda on the window's thread and
        /// blocks the caller until it finishes, since WPF controls may only be changed on the
        /// thread that owns them.
        /// </summary>
        private void SetMeasurementSettingsRemoteObject(MeasurementSettingsRemoteObject measurementSettingsRemoteObject)
        {

            // Replaces the stored measurement settings that SetMeasurement, SetTrigger and
            // SetTriggerSource later use.
            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject = measurementSettingsRemoteObject;
            Dispatcher.Invoke(() =>
            {
                // Enum values go into SelectedValue as their names. This selects an item only if
                // the combo's values are those name strings, the same strings SetMeasurement
                // compares against, so what is shown and what is saved go through one set of
                // names.
                DeviceVentilationParameterPressureSource.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceVentilationParameterPressureSource.ToString();
                // A bool becomes IsChecked directly; SetMeasurement reads it back with IsChecked
                // == true.
                DynamicPressureCompensationEnabled.IsChecked = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DynamicPressureCompensationEnabled;
                DeviceFilterType.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceFilterType.ToString();
                DeviceTriggerMode.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceTriggerMode.ToString();
                DeviceGasType.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceGasType.ToString();
                DeviceVolumeStandard.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceVolumeStandard.ToString();
                // Numbers are written with ToString in the current culture, and SetMeasurement
                // reads them back with float.Parse, which also uses the current culture, so the
                // text round-trips within one culture.
                DeviceGasTypeOxygenConcentration.Text = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceGasTypeOxygenConcentration.ToString();
                DeviceBaseFlowMode.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceBaseFlowMode.ToString();
                DeviceBaseFlowValue.Text = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceBaseFlowValue.ToString();
                DeviceUlfVolumeStandard.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceUlfVolumeStandard.ToString();
                DeviceUlfGasType.SelectedValue = m_content.Pf300ProSettings.MeasurementSettingsRemoteObject.DeviceUlfGasType.ToString();
                    
            });
        }

        /// <summary>
        /// Overload for incoming data; the overload taking RoutedEventArgs is the save handler.
        /// Only the RS-232 protocol of the received block reaches a control.
        /// </summary>
        private void SetDeviceSettings(DeviceSettingsRemoteObject deviceSettingsRemoteObject)
        {
            // Stored first, so the save handler later sends through this same object.
            m_content!.Pf300ProSettings.DeviceSettingsRemoteObject = deviceSettingsRemoteObject;
            Dispatcher.Invoke(() =>
            {
                // The name string must match a value of the DeviceRS232Protocol combo, as the save
                // handler compares those same names.
                DeviceRS232Protocol.SelectedValue = m_content.Pf300ProSettings.DeviceSettingsRemoteObject.DeviceRS232Protocol.ToString();
            });
        }

        /// <summary>
        /// Stores the received device config and copies all of its shown values into the controls
        /// in one UI-thread pass; the stored object also supplies the trigger mode that
        /// SetCitrexTriggerSource and SetCitrexTrigger use.
        /// </summary>
        private void SetDeviceConfigRemoteObject(CitrexDeviceConfigRemoteObject deviceConfigRemoteObject)
        {
            // Storing before Invoke keeps the object and the controls in step even if the window's
            // thread is busy.
            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject = deviceConfigRemoteObject;
            Dispatcher.Invoke(() =>
            {
                // Enum values are written as names, which SetCitrexMeasurements and
                // SetCitrexDeviceConfigs compare against when saving.
                CitrexVentilationParameterPressureSource.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceVentilationParameterPressureSource.ToString();
                CitrexVolumeStandard.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceVolumeStandard.ToString();
                CitrexFilterType.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceFilterType.ToString();
                CitrexGasType.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceGasType.ToString();
                // Humidity and the other numbers use current-culture ToString, matching the
                // float.Parse calls of the save handlers.
                CitrexGasHumidity.Text = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceHumidity.ToString();
                CitrexPressureCompensationType.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DevicePressureCompensationType.ToString();
                CitrexRS232Protocol.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceRS232Protocol.ToString();
                CitrexTriggerMode.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceTriggerMode.ToString();
                CitrexAnalogOut1ValueModelId.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceAnalogOut1ValueModelId.ToString();
                CitrexAnalogOut2ValueModelId.SelectedValue = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceAnalogOut2ValueModelId.ToString();
                // Owner and company are strings and are assigned as they are;
                // SetCitrexDeviceConfigs sends the text back unchanged.
                CitrexOwnerName.Text = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceOwnerName;
                CitrexCompanyName.Text = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceCompanyName;
                CitrexGasTypeOxygenConcentration.Text = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceGasTypeOxygenConcentration.ToString();
                CitrexBaseFlowValue.Text = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceBaseFlowValue.ToString();
                // The option flags become checkboxes directly; the save handler reads some of them
                // back with true == IsChecked.
                CitrexScreenRotationLocked.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceScreenRotationLocked;
                CitrexBaseFlowEnabled.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceBaseFlowEnabled;
                CitrexOxygenOptionEnabled.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceOxygenOptionEnabled;
                CitrexMonitoringOptionEnabled.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceMonitoringOptionEnabled;
                CitrexTSI4000ProtocolOptionEnabled.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceTSI4000ProtocolOptionEnabled;
                CitrexFlowLabOptionEnabled.IsChecked = m_content.CitrexSettings.CitrexDeviceConfigRemoteObject.DeviceFlowLabOptionEnabled;
            });
        }

        /// <summary>
        /// Shows the trigger block for the mode held in the stored measurement settings, not a mode
        /// chosen in the form. Nothing is shown unless all three trigger blocks exist; before
        /// measurement settings are stored the ?. gives null, which matches no case. Example: with
        /// mode PEDIATRIC only DevicePediatricTrigger's nine values reach the controls.
        /// </summary>
        private void SetTriggerSource(TriggerSettingsRemoteObject triggerSettingsRemoteObject)
        {
            // The block is stored even when it cannot be shown yet, so SetTrigger and later calls
            // find it.
            m_content!.Pf300ProSettings.TriggerSettingsRemoteObject = triggerSettingsRemoteObject;
            Dispatcher.Invoke(() =>
            {
                // All three blocks are required even though only one of them is shown per mode.
                if (m_content.Pf300ProSettings.TriggerSettingsRemoteObject?.DeviceAdultTrigger != null && m_content.Pf300ProSettings.TriggerSettingsRemoteObject?.DevicePediatricTrigger != null && m_content.Pf300ProSettings.TriggerSettingsRemoteObject?.DeviceHighFrequencyTrigger != null)
                {
                    // The switch is on a nullable enum, so a missing measurement settings object
                    // or NO_TRIGGER leaves the controls as they were.
                    switch (m_content.Pf300ProSettings.MeasurementSettingsRemoteObject?.DeviceTriggerMode)
                    {
                        case TriggerMode.NO_TRIGGER:
                            break;
                        case TriggerMode.ADULT:
                            // Trigger details are visible only for an INTERNAL source, any other
                            // source hides them. Setting DeviceTriggerSource.SelectedValue below
                            // can also raise DeviceTriggerSource_SelectionChanged, which applies
                            // the same rule.
                            if (m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.Source != TriggerSource.INTERNAL)
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Hidden;
                            else
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Visible;
                            // The same nine controls serve all three modes, so switching modes
                            // overwrites what the previous mode showed.
                            DeviceTriggerSource.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.Source.ToString();
                            DeviceTriggerStartSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartSignal.ToString();
                            DeviceTriggerStartDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartDelay.ToString();
                            DeviceTriggerStartEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartEdge.ToString();
                            DeviceTriggerStartLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartLevel.ToString();
                            DeviceTriggerEndSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.EndSignal.ToString();
                            DeviceTriggerEndDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.EndDelay.ToString();
                            DeviceTriggerEndEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.EndEdge.ToString();
                            DeviceTriggerEndLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceAdultTrigger.EndLevel.ToString();
                            break;
                        case TriggerMode.PEDIATRIC:
                            // Same visibility rule and same nine controls as for ADULT, filled
                            // from the pediatric block.
                            if (m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.Source != TriggerSource.INTERNAL)
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Hidden;
                            else
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Visible;
                            DeviceTriggerSource.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.Source.ToString();
                            DeviceTriggerStartSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.StartSignal.ToString();
                            DeviceTriggerStartDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.StartDelay.ToString();
                            DeviceTriggerStartEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.StartEdge.ToString();
                            DeviceTriggerStartLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.StartLevel.ToString();
                            DeviceTriggerEndSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.EndSignal.ToString();
                            DeviceTriggerEndDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.EndDelay.ToString();
                            DeviceTriggerEndEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.EndEdge.ToString();
                            DeviceTriggerEndLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DevicePediatricTrigger.EndLevel.ToString();
                            break;
                        case TriggerMode.HIGH_FREQUENCY:
                            // Same again, filled from the high-frequency block.
                            if (m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.Source != TriggerSource.INTERNAL)
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Hidden;
                            else
                                m_content.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Visible;
                            DeviceTriggerSource.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.Source.ToString();
                            DeviceTriggerStartSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.StartSignal.ToString();
                            DeviceTriggerStartDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.StartDelay.ToString();
                            DeviceTriggerStartEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.StartEdge.ToString();
                            DeviceTriggerStartLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.StartLevel.ToString();
                            DeviceTriggerEndSignal.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.EndSignal.ToString();
                            DeviceTriggerEndDelay.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.EndDelay.ToString();
                            DeviceTriggerEndEdge.SelectedValue = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.EndEdge.ToString();
                            DeviceTriggerEndLevel.Text = m_content.Pf300ProSettings.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger.EndLevel.ToString();
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Shows the trigger block for the mode stored in the device config. If the trigger config
        /// arrives before the device config, the check below fails and nothing is shown until a
        /// later call. There is no NO_TRIGGER case, so that mode and a null mode skip the switch.
        /// </summary>
        private void SetCitrexTriggerSource(CitrexTriggerConfigRemoteObject triggerConfigRemoteObject)
        {
            // Stored before the check, so SetCitrexTrigger can use the block even when it is not
            // shown.
            m_content!.CitrexSettings.CitrexTriggerConfigRemoteObject = triggerConfigRemoteObject;
            Dispatcher.Invoke(() =>
            {


                // Needs the stored device config, its trigger mode and all three trigger blocks;
                // the first two tests overlap, as ?. already covers a null device config.
                if (m_content.CitrexSettings.CitrexDeviceConfigRemoteObject != null && m_content.CitrexSettings.CitrexDeviceConfigRemoteObject?.DeviceTriggerMode != null && m_content.CitrexSettings.CitrexTriggerConfigRemoteObject?.DeviceAdultTrigger != null && m_content.CitrexSettings.CitrexTriggerConfigRemoteObject?.DevicePediatricTrigger != null && m_content.CitrexSettings.CitrexTriggerConfigRemoteObject?.DeviceHighFrequencyTrigger != null)
                {
                    switch (m_content.CitrexSettings.CitrexDeviceConfigRemoteObject?.DeviceTriggerMode)
                    {
                        case TriggerMode.ADULT:
                            // Trigger details are visible only for an INTERNAL source; setting
                            // CitrexTriggerSource below can also raise
                            // CitrexTriggerSource_SelectionChanged, which applies the same rule.
                            if (m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.Source != TriggerSource.INTERNAL)
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Hidden;
                            else
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Visible;
                            // One set of nine controls serves every mode.
                            CitrexTriggerSource.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.Source.ToString();
                            CitrexTriggerStartSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.StartSignal.ToString();
                            CitrexTriggerStartDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.StartDelay.ToString();
                            CitrexTriggerStartEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.StartEdge.ToString();
                            CitrexTriggerStartLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.StartLevel.ToString();
                            CitrexTriggerEndSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.EndSignal.ToString();
                            CitrexTriggerEndDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.EndDelay.ToString();
                            CitrexTriggerEndEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.EndEdge.ToString();
                            CitrexTriggerEndLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceAdultTrigger.EndLevel.ToString();
                            break;
                        case TriggerMode.PEDIATRIC:
                            // Same visibility rule and controls as for ADULT, filled from the
                            // pediatric block.
                            if (m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.Source != TriggerSource.INTERNAL)
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Hidden;
                            else
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Visible;
                            CitrexTriggerSource.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.Source.ToString();
                            CitrexTriggerStartSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.StartSignal.ToString();
                            CitrexTriggerStartDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.StartDelay.ToString();
                            CitrexTriggerStartEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.StartEdge.ToString();
                            CitrexTriggerStartLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.StartLevel.ToString();
                            CitrexTriggerEndSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.EndSignal.ToString();
                            CitrexTriggerEndDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.EndDelay.ToString();
                            CitrexTriggerEndEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.EndEdge.ToString();
                            CitrexTriggerEndLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DevicePediatricTrigger.EndLevel.ToString();
                            break;
                        case TriggerMode.HIGH_FREQUENCY:
                            // Same again, filled from the high-frequency block.
                            if (m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.Source != TriggerSource.INTERNAL)
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Hidden;
                            else
                                m_content.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Visible;
                            CitrexTriggerSource.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.Source.ToString();
                            CitrexTriggerStartSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.StartSignal.ToString();
                            CitrexTriggerStartDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.StartDelay.ToString();
                            CitrexTriggerStartEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.StartEdge.ToString();
                            CitrexTriggerStartLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.StartLevel.ToString();
                            CitrexTriggerEndSignal.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.EndSignal.ToString();
                            CitrexTriggerEndDelay.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.EndDelay.ToString();
                            CitrexTriggerEndEdge.SelectedValue = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.EndEdge.ToString();
                            CitrexTriggerEndLevel.Text = m_content.CitrexSettings.CitrexTriggerConfigRemoteObject.DeviceHighFrequencyTrigger.EndLevel.ToString();
                            break;
                    }
                }
            });

        }
        /// <summary>
        /// Event which handles TriggerConfigRemoteObject changes from device
        /// </summary>
        /// <param name="sender"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "e is necessary to match the event delegate.")]
        private void TriggerConfigRemoteObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Skipped while a save runs so values echoed by the device during the save do not
            // overwrite the form. sender is cast without a type check; this handler is attached
            // only to m_citrex.TriggerConfigRemoteObject in ConnectCitrex.
            if (m_activeSaving || sender == null)
            {
                return;
            }
            // Until m_SettingsReceived is set, the check can raise the receive delegates and fill
            // the form once already; the direct call below then fills it from sender, and after
            // the flag is set that call alone keeps later changes flowing.
            CheckCitrexSettingsReceived();
            SetCitrexTriggerSource((CitrexTriggerConfigRemoteObject)sender);
        }

        /// <summary>
        /// Event which handles CitrexDeviceConfigRemoteObject changes from device
        /// </summary>
        /// <param name="sender"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "e is necessary to match the event delegate.")]
        private void OnDeviceConfigRemoteObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Attached only to m_citrex.DeviceConfigRemoteObject, so the cast of sender holds;
            // skipped during saves like the other PropertyChanged handlers.
            if (m_activeSaving || sender == null)
            {
                return;
            }
            // May forward the device and trigger configs once; the call below refreshes the device
            // config form from sender every time.
            CheckCitrexSettingsReceived();
            SetDeviceConfigRemoteObject((CitrexDeviceConfigRemoteObject)sender);
        }

        /// <summary>
        /// Event which handles MeasurementSettingsRemoteObject changes from device
        /// </summary>
        /// <param name="sender"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "e is necessary to match the event delegate.")]
        private void MeasurementSettingsRemoteObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Attached only to m_pf300Pro.MeasurementSettingsRemoteObject in Connect, so the cast
            // of sender holds.
            if (m_activeSaving || sender == null)
            {
                return;
            }
            // CheckSettingsReceived sends fresh device and measurement requests on every call,
            // including this one.
            CheckSettingsReceived();
            SetMeasurementSettingsRemoteObject((MeasurementSettingsRemoteObject)sender);
            
        }
        /// <summary>
        /// Event which handles DeviceSettingsRemoteObject changes from device
        /// </summary>
        /// <param name="sender"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "e is necessary to match the event delegate.")]
        private void DeviceSettingsRemoteObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Attached only to m_pf300Pro.DeviceSettingsRemoteObject in Connect.
            if (m_activeSaving || sender == null)
            {
                return;
            }
            // Same check as the other m_pf300Pro callbacks, then the RS-232 control is refreshed
            // from sender.
            CheckSettingsReceived();
            SetDeviceSettings((DeviceSettingsRemoteObject)sender);
        }

        /// <summary>
        /// Event which handles TriggerSettingsRemoteObject changes from device
        /// </summary>
        /// <param name="sender"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "e is necessary to match the event delegate.")]
        private void TriggerSettingsRemoteObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Attached only to m_pf300Pro.TriggerSettingsRemoteObject in Connect.
            if (m_activeSaving || sender == null)
            {
                return;
            }
            // After the check, SetTriggerSource shows the block only if measurement settings with
            // a trigger mode are stored.
            CheckSettingsReceived();
            SetTriggerSource((TriggerSettingsRemoteObject)sender);
        }

        /// <summary>
        /// Check, if the settings have been received from the Citrex device.
        /// Should this not be the case, the request is sent to the device via the remote objects.
        /// </summary>
        private void CheckCitrexSettingsReceived()
        {
            // Return if Citrex not available.
            if (m_citrex == null)
            {
                return;
            }

            // Read before the flag test; the trigger config is fetched separately inside the block
            // below.
            CitrexDeviceConfigRemoteObject deviceConfigRemoteObject = m_citrex.DeviceConfigRemoteObject;
            // m_SettingsReceived is shared with CheckSettingsReceived, so once either device has
            // forwarded a block this method neither forwards nor requests anything until
            // Disconnect or OnClosing clears it. Both blocks are handled in one pass: a ready
            // device config sets the flag, yet the trigger config is still forwarded or requested
            // in the same call.
            if (!m_SettingsReceived)
            {
                // Example: on the first all-data packet neither block has arrived, so both
                // RequestSettings calls go out; a later packet finds them received and forwards
                // both through the receive delegates.
                if (deviceConfigRemoteObject.SettingsReceived)
                {
                    m_SettingsReceived = true;
                    // Raising the delegate runs OnDeviceConfigRemoteObjectReceiveEvent
                    // synchronously, which fills the form unless a save is active.
                    DeviceConfigRemoteObjectReceiveEvent?.Invoke(this, deviceConfigRemoteObject);
                }
                else
                {
                    // Request device config settings.
                    deviceConfigRemoteObject.RequestSettings();
                }

                CitrexTriggerConfigRemoteObject triggerConfigRemoteObject = m_citrex.TriggerConfigRemoteObject;
                // Checked even if the device config above has just set the flag, since both tests
                // sit in the same block.
                if (triggerConfigRemoteObject.SettingsReceived)
                {
                    m_SettingsReceived = true;
                    // Runs OnTriggerConfigRemoteObjectReceiveEvent, whose Set method shows the
                    // block only once the device config is stored too.
                    TriggerConfigRemoteObjectReceiveEvent?.Invoke(this, triggerConfigRemoteObject);
                }
                else
                {
                    // Request trigger config settings.
                    triggerConfigRemoteObject.RequestSettings();
                }
            }
        }


        /// <summary>
        /// Requests the device and measurement settings from the FlowAnalyserPRO
        /// and checks, if settings have been received.
        /// </summary>
        private void CheckSettingsReceived()
        {
            // Return if FlowAnalyserPRO not available.
            if (m_pf300Pro == null)
            {
                return;
            }

            // Device and measurement settings are requested on every call, before the flag is
            // looked at, so each all-data packet and each PropertyChanged callback from m_pf300Pro
            // sends both requests again. Trigger settings are never requested here.
            SettingRequestRemoteObject settingRequestRemoteObject = m_pf300Pro.SettingRequestRemoteObject;
            settingRequestRemoteObject.RequestDeviceSettings();
            settingRequestRemoteObject.RequestMeasurementSettings();

            // The remote objects report through SettingsReceived whether a block has arrived; the
            // requests above do not wait for an answer.
            DeviceSettingsRemoteObject deviceSettingsRemoteObject = m_pf300Pro.DeviceSettingsRemoteObject;
            
            // Blocks are tried in the order device, trigger, measurement, and each later one only
            // while m_SettingsReceived is still false. Example: when device settings have arrived,
            // only DeviceSettingsRemoteObjectReceiveEvent is raised, and trigger and measurement
            // settings then reach the form only through their PropertyChanged callbacks.
            if (!m_SettingsReceived)
            {
                if (deviceSettingsRemoteObject.SettingsReceived)
                {
                    m_SettingsReceived = true;
                    DeviceSettingsRemoteObjectReceiveEvent?.Invoke(this, deviceSettingsRemoteObject);
                }
            }

            if (!m_SettingsReceived)
            {
                
                // Reached only when device settings were not ready; its delegate leads to
                // SetTriggerSource.
                TriggerSettingsRemoteObject triggerSettingsRemoteObject = m_pf300Pro.TriggerSettingsRemoteObject;
                if (triggerSettingsRemoteObject.SettingsReceived)
                {
                    m_SettingsReceived = true;
                    TriggerSettingsRemoteObjectReceiveEvent?.Invoke(this, triggerSettingsRemoteObject);
                }
            }

            if (!m_SettingsReceived)
            {
                // Reached only when neither device nor trigger settings were ready.
                MeasurementSettingsRemoteObject measurementSettingsRemoteObject = m_pf300Pro.MeasurementSettingsRemoteObject;
                if (measurementSettingsRemoteObject.SettingsReceived)
                {
                    m_SettingsReceived = true;
                    MeasurementSettingsRemoteObjectReceiveEvent?.Invoke(this, measurementSettingsRemoteObject);
                }
            }
        }

        /// <summary>
        /// Event handler, if the user wants to save the settings for device.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="e">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetDeviceSettings(object _, RoutedEventArgs e)
        {
            // Lock the event handling in the PropertyChanged callback
            // while this method is processed.
            m_activeSaving = true;
            // Dispatcher.Invoke runs the lambda on the window's thread and waits for it, so
            // m_activeSaving is still set while the controls are read.
            Dispatcher.Invoke(() =>
            {
                // Set the Rs 232 protocol
                foreach (Pf300ProRS232Protocol rs232Protocol in Enum.GetValues(typeof(Pf300ProRS232Protocol)))
                {
                    // SelectedValue is compared with each Pf300ProRS232Protocol name and the first
                    // equal name is sent; the flag is cleared just before that send, so
                    // PropertyChanged callbacks from then on are handled again.
                    if (rs232Protocol.ToString() == DeviceRS232Protocol.SelectedValue.ToString())
                    {
                        m_activeSaving = false;
                        // ?. sends nothing while no device settings object has been stored by the
                        // receive path.
                        m_content!.Pf300ProSettings.DeviceSettingsRemoteObject?.SendRS232Protocol(rs232Protocol);
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// Event handler, if the user wants to save the settings for measurement.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="e">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetMeasurement(object _, RoutedEventArgs e)
        {
            // Lock the event handling in the PropertyChanged callback
            // while this method is processed.
            m_activeSaving = true;
            // Dispatcher.Invoke rethrows an exception raised inside the lambda on this thread, so
            // the catch also covers a null SelectedValue; sends made before the failing step have
            // already gone out and are not undone.
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // Set the calibration mode.
                    foreach (VolumeStandard volumeStandard in Enum.GetValues(typeof(VolumeStandard)))
                    {
                        // Each loop maps one combo back to its enum by comparing names and sends
                        // the first match; with no match that setting is left out. Example: if
                        // DeviceVolumeStandard shows a VolumeStandard name, SendVolumeStandard
                        // gets that value and break ends the loop.
                        if (volumeStandard.ToString() == DeviceVolumeStandard.SelectedValue.ToString())
                        {
                            // ?. sends nothing while SetMeasurementSettingsRemoteObject has not
                            // yet stored a measurement settings object.
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendVolumeStandard(volumeStandard);
                            break;
                        }
                    }

                    // Set the GAS mode.
                    foreach (Pf300ProGasType gasType in Enum.GetValues(typeof(Pf300ProGasType)))
                    {
                        // Matched against Pf300ProGasType, the gas type enum of this device.
                        if (gasType.ToString() == DeviceGasType.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendGasType(gasType);
                            break;
                        }
                    }

                    // Set the ULF volume standard.
                    foreach (UlfVolumeStandard ulfVolumeStandard in Enum.GetValues(typeof(UlfVolumeStandard)))
                    {
                        // ULF volume standard and ULF gas type have their own combos and enums,
                        // separate from the main ones above.
                        if (ulfVolumeStandard.ToString() == DeviceUlfVolumeStandard.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendUlfVolumeStandard(ulfVolumeStandard);
                            break;
                        }
                    }

                    // Same name matching for the ULF gas type.
                    foreach (UlfGasType ulfGasType in Enum.GetValues(typeof(UlfGasType)))
                    {
                        if (ulfGasType.ToString() == DeviceUlfGasType.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendUlfGasType(ulfGasType);
                            break;
                        }
                    }

                    // Set the mainstream filter type.
                    foreach (FilterType filterType in Enum.GetValues(typeof(FilterType)))
                    {
                        // Filter type uses the shared FilterType enum, as the m_citrex save does.
                        if (filterType.ToString() == DeviceFilterType.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendFilterType(filterType);
                            break;
                        }
                    }

                    // Set the ventilation parameter pressure source.
                    foreach (Pf300ProVentilationParameterPressureSource pressureSource in Enum.GetValues(typeof(Pf300ProVentilationParameterPressureSource)))
                    {
                        // Pressure source is matched against the device-specific
                        // Pf300ProVentilationParameterPressureSource enum.
                        if (pressureSource.ToString() == DeviceVentilationParameterPressureSource.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendVentilationParameterPressureSource(pressureSource);
                            break;
                        }
                    }
                    // The base flow mode is matched by name and goes out through
                    // SendBaseFlowEnabled.
                    foreach (BaseFlowMode baseFlowMode in Enum.GetValues(typeof(BaseFlowMode)))
                    {
                        if (baseFlowMode.ToString() == DeviceBaseFlowMode.SelectedValue.ToString())
                        {
                            m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendBaseFlowEnabled(baseFlowMode);
                            break;
                        }
                    }
                    // float.Parse uses the current culture and throws on text that is not a number;
                    // the catch below ends the save there, as in the Citrex saves.
                    m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendBaseFlowValue(float.Parse(DeviceBaseFlowValue.Text));
                    // Both numbers are parsed before the flag is cleared; if either parse throws,
                    // the dynamic compensation setting is not sent either.
                    m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendGasTypeOxygenConcentration(float.Parse(DeviceGasTypeOxygenConcentration.Text));
                    // From here on PropertyChanged callbacks are no longer skipped, including
                    // those caused by the last send.
                    m_activeSaving = false;
                    // IsChecked == true turns the nullable checkbox state into a bool, so an
                    // indeterminate box sends false.
                    m_content.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendDynamicPressureCompensationEnabled(DynamicPressureCompensationEnabled.IsChecked == true);
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                // The save stopped early, so device updates refresh the form again.
                m_activeSaving = false;
            }
        }
        /// <summary>
        /// Event handler, if the user wants to save the settings for trigger.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="e">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetTrigger(object _, RoutedEventArgs e)
        {
            // Nothing happens before Connect has created m_pf300Pro; the trigger config goes
            // through its TriggerSettingsRemoteObject, not through the stored object in m_content.
            if (m_pf300Pro == null)
            {
                return;
            }

            // Runs inside Dispatcher.Invoke below, so exceptions from the Parse calls return to
            // the catch of this method.
            void Callback()
            {
                // There is no break, so every value whose name equals the selection is sent; the
                // mode goes to the measurement settings, the object SetTriggerSource later reads
                // it from.
                foreach (TriggerMode triggerMode in Enum.GetValues(typeof(TriggerMode)))
                {
                    if (triggerMode.ToString() == DeviceTriggerMode.SelectedValue.ToString())
                    {
                        m_content!.Pf300ProSettings.MeasurementSettingsRemoteObject?.SendTriggerMode(triggerMode);
                    }
                }
                // SET TRIGGER SOURCE
                TriggerSource triggerSource = TriggerSource.FLAG;
                // If no name matches the source combo, triggerSource keeps the FLAG default; in
                // the same way signals default to AIRWAY_FLOW and edges to Rising and Falling.
                foreach (TriggerSource source in Enum.GetValues(typeof(TriggerSource)))
                {
                    if (source.ToString() == DeviceTriggerSource.SelectedValue.ToString())
                    {
                        triggerSource = source;
                    }
                }

                // SET TRIGGER start
                TriggerSignal startSignal = TriggerSignal.AIRWAY_FLOW;
                TriggerSignal endSignal = TriggerSignal.AIRWAY_FLOW;
                // One pass over TriggerSignal fills both start and end, since both combos take
                // values of the same enum.
                foreach (TriggerSignal signal in Enum.GetValues(typeof(TriggerSignal)))
                {
                    if (signal.ToString() == DeviceTriggerStartSignal.SelectedValue.ToString()) { startSignal = signal; }
                    if (signal.ToString() == DeviceTriggerEndSignal.SelectedValue.ToString()) { endSignal = signal; }

                }

                // SET TRIGGER EDGE
                TriggerEdge startEdge = TriggerEdge.Rising;
                TriggerEdge endEdge = TriggerEdge.Falling;
                // Edges are matched the same way, start and end in one pass.
                foreach (TriggerEdge edge in Enum.GetValues(typeof(TriggerEdge)))
                {
                    if (edge.ToString() == DeviceTriggerStartEdge.SelectedValue.ToString()) { startEdge = edge; }
                    if (edge.ToString() == DeviceTriggerEndEdge.SelectedValue.ToString()) { endEdge = edge; }
                }

                // Argument order is source, start signal, edge, level, delay, then the same four
                // for the end. Levels use float.Parse and delays ushort.Parse, so a delay outside
                // 0 to 65535 throws too. Example: a start delay of 70000 makes ushort.Parse throw
                // OverflowException, and the catch below ends the save.
                TriggerConfig triggerConfig = new(triggerSource,
                                 startSignal,
                                 startEdge,
                                 float.Parse(DeviceTriggerStartLevel.Text),
                                 ushort.Parse(DeviceTriggerStartDelay.Text),
                                 endSignal,
                                 endEdge,
                                 float.Parse(DeviceTriggerEndLevel.Text),
                                 ushort.Parse(DeviceTriggerEndDelay.Text));

                // Cleared before the config is sent, so callbacks it causes are handled again; the
                // mode send above happened while the flag was still set.
                m_activeSaving = false;
                // The mode is read from the combo again: a null SelectedValue falls back to
                // ADULT's name, and a name that is no TriggerMode makes Enum.Parse throw. Example:
                // with PEDIATRIC selected the config goes to SendTriggerConfigPediatric; with
                // NO_TRIGGER only the mode was sent.
                switch (Enum.Parse(typeof(TriggerMode), $"{DeviceTriggerMode.SelectedValue ?? TriggerMode.ADULT}"))
                {
                    case TriggerMode.NO_TRIGGER:
                        break;
                    case TriggerMode.ADULT:
                        m_pf300Pro.TriggerSettingsRemoteObject.SendTriggerConfigAdult(triggerConfig);
                        break;
                    case TriggerMode.PEDIATRIC:
                        m_pf300Pro.TriggerSettingsRemoteObject.SendTriggerConfigPediatric(triggerConfig);
                        break;
                    case TriggerMode.HIGH_FREQUENCY:
                        m_pf300Pro.TriggerSettingsRemoteObject.SendTriggerConfigHighFrequency(triggerConfig);
                        break;
                }
            }

            // Raised before Invoke; on success Callback clears it just before sending the trigger
            // config.
            m_activeSaving = true;
            try
            {
                Dispatcher.Invoke(Callback);
            }
            catch (Exception ex)
            {
                // A level or delay that is not a number ends the save before the block is sent.
                Debug.WriteLine(ex.Message);
                m_activeSaving = false;
            }
        }

        /// <summary>
        /// Handles a SelectionChanged event; it reads CitrexTriggerSource and only switches
        /// IsVisibleCitrexTriggerSetting in m_content, sending nothing. It compares SelectedItem's
        /// ToString, not SelectedValue, so the rule depends on what the combo's items print as.
        /// </summary>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void CitrexTriggerSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hides the detail fields for any source other than the name of TriggerSource.INTERNAL.
            // This runs for user changes and for programmatic selection alike.
            if (CitrexTriggerSource.SelectedItem.ToString() != TriggerSource.INTERNAL.ToString())
                m_content!.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Hidden;
            else
                m_content!.CitrexSettings.IsVisibleCitrexTriggerSetting = Visibility.Visible;
        }

        /// <summary>
        /// Event handler, if the user wants to save the settings for trigger.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="e">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetCitrexTrigger(object _, RoutedEventArgs e)
        {
            // Nothing happens before ConnectCitrex has created m_citrex. The steps follow
            // SetTrigger, with two differences: the mode is sent through the device config, and
            // there is no NO_TRIGGER check before the send.
            if (m_citrex == null)
            {
                return;
            }

            // Runs inside Dispatcher.Invoke below, so parse and enum exceptions come back to the
            // catch of this method.
            void Callback()
            {
                foreach (TriggerMode triggerMode in Enum.GetValues(typeof(TriggerMode)))
                {
                    // The trigger mode of m_citrex lives in its device config, so it is sent
                    // there, the same object SetCitrexTriggerSource reads it from.
                    if (triggerMode.ToString() == CitrexTriggerMode.SelectedValue.ToString())
                    {
                        m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendTriggerMode(triggerMode);
                    }
                }
                // SET TRIGGER SOURCE
                TriggerSource triggerSource = TriggerSource.FLAG;
                // An unmatched source keeps FLAG, unmatched signals keep AIRWAY_FLOW and unmatched
                // edges keep Rising and Falling.
                foreach (TriggerSource source in Enum.GetValues(typeof(TriggerSource)))
                {
                    if (source.ToString() == CitrexTriggerSource.SelectedValue.ToString())
                    {
                        triggerSource = source;
                    }
                }

                // SET TRIGGER start
                TriggerSignal startSignal = TriggerSignal.AIRWAY_FLOW;
                TriggerSignal endSignal = TriggerSignal.AIRWAY_FLOW;
                foreach (TriggerSignal signal in Enum.GetValues(typeof(TriggerSignal)))
                {
                    if (signal.ToString() == CitrexTriggerStartSignal.SelectedValue.ToString()) { startSignal = signal; }
                    if (signal.ToString() == CitrexTriggerEndSignal.SelectedValue.ToString()) { endSignal = signal; }

                }

                // SET TRIGGER EDGE
                TriggerEdge startEdge = TriggerEdge.Rising;
                TriggerEdge endEdge = TriggerEdge.Falling;
                foreach (TriggerEdge edge in Enum.GetValues(typeof(TriggerEdge)))
                {
                    if (edge.ToString() == CitrexTriggerStartEdge.SelectedValue.ToString()) { startEdge = edge; }
                    if (edge.ToString() == CitrexTriggerEndEdge.SelectedValue.ToString()) { endEdge = edge; }
                }

                // Same argument order and parsing as in SetTrigger: float for levels, ushort for
                // delays, so a delay of 70000 or a negative delay ends the save.
                TriggerConfig triggerConfig = new(triggerSource,
                                 startSignal,
                                 startEdge,
                                 float.Parse(CitrexTriggerStartLevel.Text),
                                 ushort.Parse(CitrexTriggerStartDelay.Text),
                                 endSignal,
                                 endEdge,
                                 float.Parse(CitrexTriggerEndLevel.Text),
                                 ushort.Parse(CitrexTriggerEndDelay.Text));

                // Cleared before the config send so callbacks caused by it are handled again.
                m_activeSaving = false;
                // A null SelectedValue falls back to ADULT. object.ToString is annotated as able
                // to return null, so a null name is replaced by ADULT's name in general format,
                // which for a named value equals its plain ToString.
                var triggerModeName = ((CitrexTriggerMode.SelectedValue == null) ? TriggerMode.ADULT : CitrexTriggerMode.SelectedValue).ToString();
                if (triggerModeName == null)
                {
                    triggerModeName = TriggerMode.ADULT.ToString("G");
                }
                // Example: HIGH_FREQUENCY sends the config through SendTriggerConfigHighFrequency;
                // NO_TRIGGER sends no config, only the mode from the loop above.
                switch (Enum.Parse(typeof(TriggerMode), triggerModeName))
                {
                    case TriggerMode.NO_TRIGGER:
                        break;
                    case TriggerMode.ADULT:
                        m_citrex.TriggerConfigRemoteObject.SendTriggerConfigAdult(triggerConfig);
                        break;
                    case TriggerMode.PEDIATRIC:
                        m_citrex.TriggerConfigRemoteObject.SendTriggerConfigPediatric(triggerConfig);
                        break;
                    case TriggerMode.HIGH_FREQUENCY:
                        m_citrex.TriggerConfigRemoteObject.SendTriggerConfigHighFrequency(triggerConfig);
                        break;
                }
            }

            // Raised before Invoke; on success Callback clears it just before the config is sent.
            m_activeSaving = true;
            try
            {
                Dispatcher.Invoke(Callback);
            }
            catch (Exception ex)
            {
                // A level or delay that is not a number ends the save before the block is sent.
                Debug.WriteLine(ex.Message);
                m_activeSaving = false;
            }
        }
        /// <summary>
        /// Event handler, if the user wants to save the settings for measurement.
        /// </summary>
        /// <param name="_">The event sender object.</param>
        /// <param name="e">The associated event data.</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetCitrexMeasurements(object _, RoutedEventArgs e)
        {
            // Lock the event handling in the PropertyChanged callback
            // while this method is processed.
            m_activeSaving = true;

            // All sends run inside one Invoke in order. Example: if float.Parse rejects the
            // humidity text, volume standard, gas type and filter type have already been sent,
            // pressure compensation and pressure source are not, and the catch clears the flag.
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // Set the Volume Standard.
                    foreach (VolumeStandard volumeStandard in Enum.GetValues(typeof(VolumeStandard)))
                    {
                        // Unlike SetMeasurement these loops have no break, so every value whose
                        // name equals the selection is sent.
                        if (volumeStandard.ToString() == CitrexVolumeStandard.SelectedValue.ToString())
                        {
                            // ?. sends nothing while no device config has been stored by
                            // SetDeviceConfigRemoteObject.
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendVolumeStandard(volumeStandard);
                        }
                    }

                    // Set the GAS mode.
                    foreach (CitrexGasType gasType in Enum.GetValues(typeof(CitrexGasType)))
                    {
                        // CitrexGasType is both the enum and the combo's name here; inside the
                        // foreach it names the control.
                        if (gasType.ToString() == CitrexGasType.SelectedValue.ToString())
                        {
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendGasType(gasType);
                        }
                    }

                    // Set the mainstream filter type.
                    foreach (FilterType filterType in Enum.GetValues(typeof(FilterType)))
                    {
                        if (filterType.ToString() == CitrexFilterType.SelectedValue.ToString())
                        {
                            // Filter type uses the shared FilterType enum.
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendFilterType(filterType);
                        }
                    }
                    // Humidity is parsed with the current culture, matching how
                    // SetDeviceConfigRemoteObject wrote it.
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendHumidity(float.Parse(CitrexGasHumidity.Text));

                    foreach (SensorPressureCompensationType pressureCompensationType in Enum.GetValues(typeof(SensorPressureCompensationType)))
                    {
                        // Pressure compensation is matched against SensorPressureCompensationType
                        // names.
                        if (pressureCompensationType.ToString() == CitrexPressureCompensationType.SelectedValue.ToString())
                        {
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendPressureCompensationType(pressureCompensationType);
                        }
                    }
                    // Set the ventilation parameter pressure source.

                    foreach (CitrexVentilationParameterPressureSource pressureSource in Enum.GetValues(typeof(CitrexVentilationParameterPressureSource)))
                    {
                        // m_activeSaving is cleared inside the match, right before the pressure
                        // source is sent, so callbacks from this send onward are handled again.
                        if (pressureSource.ToString() == CitrexVentilationParameterPressureSource.SelectedValue.ToString())
                        {
                            m_activeSaving = false;
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendVentilationParameterPressureSource(pressureSource);
                        }
                    }
                });
            }
            catch (Exception ex){
                Debug.WriteLine(ex.Message);
                // The save stopped early, so device updates refresh the form again.
                m_activeSaving = false;
            }
        }

        /// <summary>
        /// Saves the interface and owner part of the device config of m_citrex inside one Invoke,
        /// in the order the calls appear; if a parse throws, every later setting is left unsent and
        /// the catch clears the flag.
        /// </summary>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void SetCitrexDeviceConfigs(object _, RoutedEventArgs e)
        {
            // Lock the event handling in the PropertyChanged callback
            // while this method is processed.
            m_activeSaving = true;
            try
            {
                Dispatcher.Invoke(() =>
                {


                    // Set the Rs 232 protocol
                    foreach (CitrexRS232Protocol rs232Protocol in Enum.GetValues(typeof(CitrexRS232Protocol)))
                    {
                        // No break: every RS-232 value whose name equals the selection is sent.
                        if (rs232Protocol.ToString() == CitrexRS232Protocol.SelectedValue.ToString())
                        {
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendRS232Protocol(rs232Protocol);
                        }
                    }

                    // Each AnalogOutValueModelId is compared with both output combos in the same
                    // pass, so both outputs can receive the same value.
                    foreach (AnalogOutValueModelId valueModelId in Enum.GetValues(typeof(AnalogOutValueModelId)))
                    {
                        if (valueModelId.ToString() == CitrexAnalogOut1ValueModelId.SelectedValue.ToString())
                        {
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendAnalogOut1ValueModelId(valueModelId);
                        }

                        if (valueModelId.ToString() == CitrexAnalogOut2ValueModelId.SelectedValue.ToString())
                        {
                            m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendAnalogOut2ValueModelId(valueModelId);
                        }

                    }

                    // Owner and company text go out exactly as typed, empty strings included.
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendOwnerName(CitrexOwnerName.Text);
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendOwnerCompany(CitrexCompanyName.Text);
                    // true == IsChecked turns the nullable checkbox state into a bool, so an
                    // indeterminate box sends false.
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendBaseFlowEnabled(true == CitrexBaseFlowEnabled.IsChecked);
                    // Base flow value is parsed with the current culture; a rejected text stops
                    // the save before screen rotation and oxygen are sent.
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendBaseFlowValue(float.Parse(CitrexBaseFlowValue.Text));
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendScreenRotationLocked(true == CitrexScreenRotationLocked.IsChecked);
                    // o2 stays 0 when the oxygen option box is not checked, whatever the text
                    // says. Example: box unchecked with text 21 sends 0; box checked with 21 sends
                    // 21; box checked with non-numeric text throws and nothing more is sent.
                    float o2 = 0;
                    if(CitrexOxygenOptionEnabled.IsChecked == true)
                    {
                        o2 = float.Parse(CitrexGasTypeOxygenConcentration.Text);
                    }
                    // Cleared just before the last send, so callbacks from it onward are handled
                    // again.
                    m_activeSaving = false;
                    m_content!.CitrexSettings.CitrexDeviceConfigRemoteObject?.SendGasTypeOxygenConcentration(o2);
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                // The save stopped early, so device updates refresh the form again.
                m_activeSaving = false;
            }
        }

        /// <summary>
        /// Event to connect to Citrex device based on the remote object changes
        /// </summary>
        /// <param name="_"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void ConnectCitrex(object _, RoutedEventArgs e)
        {
            // The new object from CitrexConnection.Connect replaces m_citrex, and the five
            // handlers below attach to it; OnClosing detaches the same five. The result is used
            // without a null check.
            m_citrex = CitrexConnection.Connect();

            // From here on, all-data packets start CheckCitrexSettingsReceived and so the first
            // settings transfer.
            m_citrex.ValuesAllDataRemoteObject.AllDataHandler += HandleCitrexAllData;
            m_citrex.ValuesFastDataRemoteObject.FastDataHandler += HandleCitrexFastData;
            m_citrex.ExceptionOccurred += Device_ExceptionOccurred;
            // PropertyChanged of the two config objects keeps the form updated after the first
            // transfer.
            m_citrex.DeviceConfigRemoteObject.PropertyChanged += OnDeviceConfigRemoteObject_PropertyChanged;
            m_citrex.TriggerConfigRemoteObject.PropertyChanged += TriggerConfigRemoteObject_PropertyChanged;
        }

        /// <summary>
        /// Event to connect to FlowAnalyser Pro device based on the remote object changes
        /// </summary>
        /// <param name="_"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void Connect(object _, RoutedEventArgs e)
        {
            // The new object from Pf300ProConnection.Connect replaces m_pf300Pro; the seven
            // subscriptions below match the seven removals in OnClosing.
            m_pf300Pro = Pf300ProConnection.Connect();

            m_pf300Pro.ExceptionOccurred += Device_ExceptionOccurred;
            // All-data packets start CheckSettingsReceived, which requests device and measurement
            // settings with each packet.
            m_pf300Pro.ValuesAllDataRemoteObject.AllDataHandler += HandlePF300ProAllData;
            m_pf300Pro.ValuesFastDataRemoteObject.FastDataHandler += HandlePF300ProFastData;
            m_pf300Pro.ValuesIrmaDataRemoteObject.IrmaDataHandler += HandlePF300ProIrmaData;
            // The three PropertyChanged subscriptions keep the settings forms current after the
            // first transfer.
            m_pf300Pro.MeasurementSettingsRemoteObject.PropertyChanged += MeasurementSettingsRemoteObject_PropertyChanged;
            m_pf300Pro.DeviceSettingsRemoteObject.PropertyChanged += DeviceSettingsRemoteObject_PropertyChanged;
            m_pf300Pro.TriggerSettingsRemoteObject.PropertyChanged += TriggerSettingsRemoteObject_PropertyChanged;
        }

        /// <summary>
        /// Event to disconnect to FlowAnalyserPro and Citrex device based on the remote object changes
        /// </summary>
        /// <param name="_"> Object which sends the event.</param>
        /// <param name="e"> Object which holds the corresponding values</param>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void Disconnect(object _, RoutedEventArgs e)
        {
            // Clearing m_SettingsReceived lets the first all-data packet after a reconnect forward
            // settings again. Both connection classes are closed whichever device is in use;
            // m_pf300Pro, m_citrex and their handlers stay as they are.
            m_SettingsReceived = false;
            Pf300ProConnection.Disconnect();
            CitrexConnection.Disconnect();
        }

        /// <summary>
        /// Handles a SelectionChanged event of DeviceTriggerSource and only switches
        /// Pf300ProSettings.IsVisibleTriggerSetting; SetTriggerSource sets the same property before
        /// changing the selection, so both agree for INTERNAL and for every other source.
        /// </summary>
        [SuppressMessage("SonarLint", "S1172", Justification = "Suppress it, because we have to match the event delegate.")]
        private void DeviceTriggerSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as for the Citrex: the detail fields are visible only while the displayed
            // source is the internal one.
            if (DeviceTriggerSource.SelectedItem.ToString() != TriggerSource.INTERNAL.ToString())
                m_content!.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Hidden;
            else
                m_content!.Pf300ProSettings.IsVisibleTriggerSetting = Visibility.Visible;
        }
    } 
}
