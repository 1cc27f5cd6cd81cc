using System;
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;

/// <summary>
/// Periodic identification request; the reply fills device type, serial number, firmware and
/// calibration date.
/// </summary>
public class DeviceDetectionRemoteObject : RemoteObjectAbs
{
    // Event that triggers if a PF-300Pro device with inactive FlowLab license is detected
    public event EventHandler FlowLabLicenseNotActive;

    // True if device settings (serial number, type) has been received from the device
    public bool SettingsReceived { get; set; }

    // Last timestamp at which the system has received any response from the device
    public DateTime LastResponseReceived { get; private set; }

    // Firmware version string "1.0.002" (minor versions) or "1.0.0005" (resp. candidates)
    public string FirmwareVersion { get; private set; }

    // Serial number of the device
    public string SerialNumber { get; private set; }

    // Last calibration date of the device
    public DateTime LastCalibrationDate { get; private set; }

    // Type of the device
    public DeviceType DeviceType { get; private set; }

    // Timestamp in UTC when message has been sent (for response time log)
    private DateTime m_timeStampSend;

    /// <summary>
    /// The 10000 passed to the base is not interpreted here.
    /// </summary>
    public DeviceDetectionRemoteObject() :base(10000)
    {
        LastResponseReceived = DateTime.MinValue;
        FirmwareVersion = "";
        SerialNumber = "";
        LastCalibrationDate = DateTime.MinValue;
    }

    protected override bool Serialize(Serializer serializer)
    {
        // Recorded before sending so Deserialize can measure the round trip.
        m_timeStampSend = DateTime.UtcNow;
        try
        {
            // 0 = dummy identity (to be overwritten by the sender ifc)
            serializer.Push((byte)Identities.IdDevDetectObj);
            // Field order and widths must match the reply layout read in Deserialize; the request
            // only carries placeholders.
            serializer.Push(false); // impact: dummy param
            serializer.Push((byte)0);   // impact: dummy DevType
            serializer.Push((uint)0);   // impact: dummy SN
            serializer.Push((byte)0);   // impact: dummy major FW
            serializer.Push((uint)0);   // impact: dummy minor FW
            serializer.Push((uint)0);   // impact: dummy FW build
            serializer.Push((uint)0);   // impact: last cal date
            serializer.Push((uint)0);   // impact: reserved

            return true;
        }
        catch (Exception e)
        {
            DebugOutput.WriteDebugException(e, DebugLevel.Standard);
            return false;
        }
    }

    protected override void Deserialize(Serializer serializer)
    {
        TimeSpan responseTime = System.DateTime.UtcNow - m_timeStampSend;
        if(responseTime.TotalMilliseconds > 200)
        {
            DebugOutput.WriteDebugMessage($"Delayed response time = {responseTime.TotalMilliseconds}ms", DebugLevel.Detail);
        }
        LastResponseReceived = DateTime.UtcNow;
        
        // the identity has been already deserialized

        serializer.Pop(out byte dump);
        
        serializer.Pop(out bool licenseActive);

        serializer.Pop(out byte deviceType);
        this.DeviceType = (DeviceType)deviceType;
        serializer.Pop(out uint deviceSn);
        this.SerialNumber = GetSerialNumberString(deviceType, deviceSn);

        // Discarded byte; the major version is then read as a uint.
        serializer.Pop(out byte dump2);
        serializer.Pop(out uint FirmwareMajor);
        serializer.Pop(out uint FirmwareMinor);
        serializer.Pop(out uint FirmwareBuild);
        this.FirmwareVersion = GetFirmwareVersionString(FirmwareMajor, FirmwareMinor, FirmwareBuild);

        // last calibration date
        serializer.Pop(out uint calDate);
        // Packed date: low 16 bits year, next byte month, top byte day, e.g. 0x0F0307E8 gives
        // 2024-03-15.
        uint year = (calDate & 0x0000FFFF);
        uint month = (calDate & 0x00FF0000) >> 16;
        uint day = (calDate & 0xFF000000) >> 24;
        // Zero year means no calibration, leaving MinValue; an invalid month or day would throw
        // here.
        if(year > 0)
        {
            this.LastCalibrationDate = new DateTime((int)year, (int)month, (int)day);
        }
        // Raised on every reply while inactive, not once.
        if (!licenseActive)  // FlowLab trial licence
        {
            EventHandler handler = FlowLabLicenseNotActive;
            handler?.Invoke(this, EventArgs.Empty);
        }
        // Set last, so a throw above leaves it unchanged.
        SettingsReceived = true;
    }

    private string GetSerialNumberString(byte deviceType, uint serialNumber)
    {
        string prefix = "";

        // PF-3A (Ambient)
        if (deviceType == (byte)(DeviceType.Ambient) || deviceType == (byte)(DeviceType.PF3A))
        {
            prefix = "BB";
        }
        // PF-3G (Gas Flow)
        else if (deviceType == (byte)(DeviceType.GasFlow))
        {
            prefix = "BF";
        }
        // PF-3E (Energy)
        else if (deviceType == (byte)(DeviceType.Energy))
        {
            prefix = "BE";
        }

        // Unknown types get no prefix; numbers pad to six digits, e.g. GasFlow 42 gives
        // "BF000042".
        return prefix + String.Format("{0:000000}", serialNumber);
    }

    private string GetFirmwareVersionString(uint major, uint minor, uint build)
    {
        // Only build is padded, e.g. 1, 0, 2 gives "1.0.002" and build 5 gives "1.0.005".
        return $"{major}.{minor}.{build:000}";
    }
}
