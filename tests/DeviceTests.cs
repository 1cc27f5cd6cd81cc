using System;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceStandIn;
using peldedex.WelvirelUsbProtocol;
using peldedex.WelvirelUsbProtocol.Device.Citrex;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using peldedex.WelvirelUsbProtocol.Extensions;
using WelvirelUsbProtocol.Citrex;
using WelvirelUsbProtocol.PF300Pro;

namespace Welvirel.Tests
{
    /// <summary>
    /// Jobs 2 to 10 through the device classes as MainWindow uses them, against the stand-ins.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// SpinUntil only returns false when the timeout runs out. Checking the condition once more
        /// turns a timeout into a failed assertion instead of a silently passing test.
        /// </summary>
        private static void WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            SpinWait.SpinUntil(condition, timeoutMs);
            Assert.True(condition());
        }

        /// <summary>
        /// Requests the settings as MainWindow.CheckSettingsReceived does and waits for all of them.
        /// </summary>
        private static void ReadSettings(FlowAnalyserPro device)
        {
            // No trigger request is sent. The Pf300ProStandIn sends all trigger settings after the
            // measurement settings when it gets a measurement-settings request, so the wait also
            // covers one of the trigger modes arriving.
            device.SettingRequestRemoteObject.RequestDeviceSettings();
            device.SettingRequestRemoteObject.RequestMeasurementSettings();
            WaitFor(() => device.DeviceSettingsRemoteObject.SettingsReceived && device.MeasurementSettingsRemoteObject.SettingsReceived
                && device.TriggerSettingsRemoteObject.DeviceHighFrequencyTrigger != null);
        }

        [Fact]
        public void Pf300ProConnectsShowsLiveDataAndReadsItsSettings()
        {
            using Pf300ProStandIn standIn = new();
            FlowAnalyserPro device = new();
            PF300ProFastData fast = null;
            PF300ProAllData all = null;
            PF300ProIrmaData irma = null;
            device.ValuesFastDataRemoteObject.FastDataHandler += (_, data) => fast = data;
            device.ValuesAllDataRemoteObject.AllDataHandler += (_, data) => all = data;
            device.ValuesIrmaDataRemoteObject.IrmaDataHandler += (_, data) => irma = data;

            // Connect returns after the detection exchange, so IsConnected can be asserted at
            // once. The value handlers fire later from the streams.
            device.Connect(standIn.PortName);
            try
            {
                Assert.True(device.IsConnected);
                WaitFor(() => fast != null && all != null && irma != null);
                Assert.InRange(fast.Flow, -30.01f, 30.01f);
                Assert.Equal(37f, all.Temperature, 0.01f);
                Assert.Equal(15f, all.BreathRate, 0.01f);
                Assert.Equal(5f, irma.IrmaCO2, 0.01f);

                ReadSettings(device);
                Assert.Equal(Pf300ProRS232Protocol.Standard, device.DeviceSettingsRemoteObject.DeviceRS232Protocol);
                Assert.Equal(FilterType.Medium, device.MeasurementSettingsRemoteObject.DeviceFilterType);
                Assert.Equal(VolumeStandard.BTPS, device.MeasurementSettingsRemoteObject.DeviceVolumeStandard);
                Assert.Equal(40f, device.MeasurementSettingsRemoteObject.DeviceGasTypeOxygenConcentration);
                Assert.Equal(3f, device.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartLevel, 0.001f);
                Assert.Equal(TriggerEdge.Falling, device.TriggerSettingsRemoteObject.DevicePediatricTrigger.EndEdge);
            }
            finally
            {
                device.Disconnect();
            }
        }

        [Fact]
        public void Pf300ProSavedSettingsAreReadBackByASecondConnection()
        {
            using Pf300ProStandIn standIn = new();
            FlowAnalyserPro device = new();
            device.Connect(standIn.PortName);
            ReadSettings(device);
            TriggerConfig adult = new(TriggerSource.INTERNAL, TriggerSignal.AIRWAY_PRESSURE, TriggerEdge.Falling, 2.5f, 10,
                                      TriggerSignal.AIRWAY_FLOW, TriggerEdge.Rising, 4f, 20);

            device.MeasurementSettingsRemoteObject.SendFilterType(FilterType.High);
            device.MeasurementSettingsRemoteObject.SendBaseFlowValue(30f);
            device.TriggerSettingsRemoteObject.SendTriggerConfigAdult(adult);
            device.DeviceSettingsRemoteObject.SendRS232Protocol(Pf300ProRS232Protocol.Tsi4000);
            // Only the trigger echo is awaited before disconnecting; the other three sends are
            // not.
            WaitFor(() => device.TriggerSettingsRemoteObject.DeviceAdultTrigger.StartDelay == 10);
            device.Disconnect();

            FlowAnalyserPro second = new();
            second.Connect(standIn.PortName);
            try
            {
                ReadSettings(second);
                Assert.Equal(FilterType.High, second.MeasurementSettingsRemoteObject.DeviceFilterType);
                Assert.Equal(30f, second.MeasurementSettingsRemoteObject.DeviceBaseFlowValue, 0.001f);
                // The volume standard was never sent. It still reads BTPS only if the full blocks
                // sent for filter and base flow carried the untouched fields along.
                Assert.Equal(VolumeStandard.BTPS, second.MeasurementSettingsRemoteObject.DeviceVolumeStandard);
                Assert.Equal(Pf300ProRS232Protocol.Tsi4000, second.DeviceSettingsRemoteObject.DeviceRS232Protocol);
                TriggerConfig readBack = second.TriggerSettingsRemoteObject.DeviceAdultTrigger;
                // The with-expression copies the levels from the read-back config, so every other
                // field is compared exactly. The levels are checked separately with a tolerance
                // because they make a round trip through SI units (2.5 L/min ↔ m³/s) and may not
                // come back bit-exact.
                Assert.Equal(adult with { StartLevel = readBack.StartLevel, EndLevel = readBack.EndLevel }, readBack);
                Assert.Equal(2.5f, readBack.StartLevel, 0.001f);
                Assert.Equal(4f, readBack.EndLevel, 0.001f);
            }
            finally
            {
                second.Disconnect();
            }
        }

        [Fact]
        public void CitrexConnectsShowsLiveDataAndSavesItsConfiguration()
        {
            using CitrexStandIn standIn = new();
            Citrex device = new();
            CitrexFastData fast = null;
            CitrexAllData all = null;
            device.ValuesFastDataRemoteObject.FastDataHandler += (_, data) => fast = data;
            device.ValuesAllDataRemoteObject.AllDataHandler += (_, data) => all = data;

            device.Connect(standIn.PortName);
            try
            {
                Assert.True(device.IsConnected);
                WaitFor(() => fast != null && all != null);
                Assert.InRange(fast.Flow, -30.01f, 30.01f);
                Assert.InRange(all.PressureHigh, 1013f, 1033f);
                Assert.Equal(2f, all.IrmaSevoflurane);

                // as MainWindow.CheckCitrexSettingsReceived
                device.DeviceConfigRemoteObject.RequestSettings();
                device.TriggerConfigRemoteObject.RequestSettings();
                WaitFor(() => device.DeviceConfigRemoteObject.SettingsReceived && device.TriggerConfigRemoteObject.SettingsReceived);
                Assert.Equal(FilterType.Medium, device.DeviceConfigRemoteObject.DeviceFilterType);
                Assert.Equal(50f, device.DeviceConfigRemoteObject.DeviceHumidity);
                Assert.Equal(AnalogOutValueModelId.Volume, device.DeviceConfigRemoteObject.DeviceAnalogOut2ValueModelId);
                Assert.Equal(3f, device.TriggerConfigRemoteObject.DevicePediatricTrigger.StartLevel);

                // as the save handlers
                TriggerConfig pediatric = new(TriggerSource.EXTERNAL, TriggerSignal.CHANNEL_PRESSURE, TriggerEdge.Falling, 1.5f, 5,
                                              TriggerSignal.AIRWAY_FLOW, TriggerEdge.Rising, 2f, 7);
                device.DeviceConfigRemoteObject.SendOwnerName("Ann Smith");
                device.DeviceConfigRemoteObject.SendBaseFlowValue(12.5f);
                device.TriggerConfigRemoteObject.SendTriggerConfigPediatric(pediatric);
                // Both values are awaited because they come back in separate replies: the full
                // config block and all three trigger blocks.
                WaitFor(() => device.DeviceConfigRemoteObject.DeviceBaseFlowValue == 12.5f && pediatric.Equals(device.TriggerConfigRemoteObject.DevicePediatricTrigger));
                Assert.Equal("Ann Smith", device.DeviceConfigRemoteObject.DeviceOwnerName);
                Assert.Equal("", device.DeviceConfigRemoteObject.DeviceCompanyName);
                Assert.Equal(FilterType.Medium, device.DeviceConfigRemoteObject.DeviceFilterType);
                Assert.Equal(3f, device.TriggerConfigRemoteObject.DeviceAdultTrigger.StartLevel);

                // Reconnecting the same Citrex object checks that Disconnect leaves it reusable.
                device.Disconnect();
                Assert.False(device.IsConnected);
                device.Connect(standIn.PortName);
                Assert.True(device.IsConnected);
            }
            finally
            {
                device.Disconnect();
            }
        }

        [Fact]
        public void CitrexSavedMeasurementSettingsAreReadBackByASecondConnection()
        {
            using CitrexStandIn standIn = new();
            Citrex device = new();
            device.Connect(standIn.PortName);
            device.DeviceConfigRemoteObject.RequestSettings();
            WaitFor(() => device.DeviceConfigRemoteObject.SettingsReceived);

            // as MainWindow.SetCitrexMeasurements, each changed from the stand-in's start value
            device.DeviceConfigRemoteObject.SendVolumeStandard(VolumeStandard.STP);
            device.DeviceConfigRemoteObject.SendGasType(CitrexGasType.HeliumO2);
            device.DeviceConfigRemoteObject.SendFilterType(FilterType.Low);
            device.DeviceConfigRemoteObject.SendHumidity(20f);
            device.DeviceConfigRemoteObject.SendPressureCompensationType(SensorPressureCompensationType.Static);
            device.DeviceConfigRemoteObject.SendVentilationParameterPressureSource(CitrexVentilationParameterPressureSource.ChannelPressure);
            // Only the last of the six sends is awaited before disconnecting.
            WaitFor(() => device.DeviceConfigRemoteObject.DeviceVentilationParameterPressureSource == CitrexVentilationParameterPressureSource.ChannelPressure);
            device.Disconnect();

            Citrex second = new();
            second.Connect(standIn.PortName);
            try
            {
                second.DeviceConfigRemoteObject.RequestSettings();
                WaitFor(() => second.DeviceConfigRemoteObject.SettingsReceived);
                Assert.Equal(VolumeStandard.STP, second.DeviceConfigRemoteObject.DeviceVolumeStandard);
                Assert.Equal(CitrexGasType.HeliumO2, second.DeviceConfigRemoteObject.DeviceGasType);
                Assert.Equal(FilterType.Low, second.DeviceConfigRemoteObject.DeviceFilterType);
                Assert.Equal(20f, second.DeviceConfigRemoteObject.DeviceHumidity);
                Assert.Equal(SensorPressureCompensationType.Static, second.DeviceConfigRemoteObject.DevicePressureCompensationType);
                Assert.Equal(CitrexVentilationParameterPressureSource.ChannelPressure, second.DeviceConfigRemoteObject.DeviceVentilationParameterPressureSource);
            }
            finally
            {
                second.Disconnect();
            }
        }

        [Fact]
        public void PortsAreFoundByOpeningThemAndAreClosedAgain()
        {
            using CitrexStandIn standIn = new();

            // The port comes back initialized but closed: OpenPort opens it to probe and closes it
            // again. A path that does not exist gives null.
            System.IO.Ports.SerialPort port = SerialPortUtility.OpenPort(standIn.PortName);

            Assert.True(port.IsInitialized());
            Assert.False(port.IsOpen);
            Assert.Null(SerialPortUtility.OpenPort("/dev/no-such-port"));
        }

        [Fact]
        public void PortWhereNothingAnswersIsClosedAgain()
        {
            using Pf300ProStandIn standIn = new();
            standIn.StopAnswering();
            FlowAnalyserPro device = new();
            // Counts this process's file descriptors that link to the port. The PseudoTerminal
            // keeps its own slave side open, so the count is compared with the one taken before
            // Connect rather than with zero.
            Func<int> openPorts = () => new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Count(fd => fd.LinkTarget == standIn.PortName);
            int openBefore = openPorts();

            device.Connect(standIn.PortName);

            Assert.False(device.IsConnected);
            Assert.Equal(openBefore, openPorts());
        }

        [Fact]
        public void DeviceThatStopsAnsweringIsReportedOnceAndCanBeDisconnectedFromTheHandler()
        {
            using CitrexStandIn standIn = new();
            Citrex device = new();
            int reports = 0;
            // The counter is incremented with Interlocked because the handler may run on another
            // thread.
            device.ExceptionOccurred += (_, _) =>
            {
                Interlocked.Increment(ref reports);
                // as the window, which shows a message box first while the watchdog keeps ticking
                Thread.Sleep(CitrexProtocol.DEVICE_DETECTION_INTERVAL * 5 / 2);
                device.Disconnect();
            };
            device.Connect(standIn.PortName);
            Assert.True(device.IsConnected);

            standIn.StopAnswering();

            WaitFor(() => !device.IsConnected, 12000);
            // One extra interval gives a late second report time to arrive before the count is
            // checked.
            Thread.Sleep(CitrexProtocol.DEVICE_DETECTION_INTERVAL);
            Assert.Equal(1, reports);
        }
    }
}
