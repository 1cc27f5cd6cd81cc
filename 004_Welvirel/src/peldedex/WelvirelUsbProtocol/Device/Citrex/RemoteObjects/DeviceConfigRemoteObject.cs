/*
 * Keeps a local copy of a device's configuration as change-notifying properties and sends
 * single-setting changes to the device. A Send method stores a message id and payload in two
 * shared fields, then asks the remoting service to transmit this object by UniqueId. Serialize
 * later reads those fields and writes the id followed by a payload whose layout depends on the id.
 * Deserialize reads the device's complete settings record in a fixed order and pushes each value
 * through a private setter, so PropertyChanged fires only for values that actually changed, and it
 * sets SettingsReceived once the whole record has been read.
 */
using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects;

/// <summary>
/// Suppresses the range-operator style suggestion for the whole class.
/// </summary>
[SuppressMessage("Style", "IDE0057:Range-Operator verwenden", Justification = "ArrayBackup - not possible in a .net core dll")]
public class DeviceConfigRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
{
    #region Constants

    /// <summary>
    /// These property-name strings are passed to NotifyPropertyChanged by the private setters
    /// below.
    /// </summary>
    public const string PROPERTY_SCALE_X_AXIS = "DeviceScaleXAxis";
    public const string PROPERTY_ANALOG_OUT1_VM_ID = "DeviceAnalogOut1ValueModelId";
    public const string PROPERTY_ANALOG_OUT2_VM_ID = "DeviceAnalogOut2ValueModelId";

    public const string PROPERTY_OWNER_NAME = "DeviceOwnerName";
    public const string PROPERTY_COMPANY_NAME = "DeviceCompanyName";
    public const string PROPERTY_ETHERNET_IP_MODE = "DeviceEthernetIpMode";
    public const string PROPERTY_ETHERNET_IP_ADDR = "DeviceEthernetIpAddr";
    public const string PROPERTY_ETHERNET_IP_MASK = "DeviceEthernetIpMask";

    public const string PROPERTY_SCREEN_ROTATION_LOCKED = "DeviceScreenRotationLocked";
    public const string PROPERTY_PRESSURE_COMPENSATION_TYPE = "DevicePressureCompensationType";
    public const string PROPERTY_FILTER_TYPE = "DeviceFilterType";
    public const string PROPERTY_TRIGGER_MODE = "DeviceTriggerMode";
    public const string PROPERTY_GAS_TYPE = "DeviceGasType";
    public const string PROPERTY_VOLUME_STANDARD = "DeviceVolumeStandard";
    public const string PROPERTY_GASTYPE_OXYGENCONCENTRATION = "DeviceGasTypeOxygenConcentration";
    public const string PROPERTY_HUMIDITY = "DeviceHumidity";
    public const string PROPERTY_BASEFLOW_ENABLED = "DeviceBaseFlowEnabled";
    public const string PROPERTY_BASEFLOW_VALUE = "DeviceBaseFlowValue";
    public const string PROPERTY_OPTION_OXYGEN_ENABLED = "DeviceOxygenOptionEnabled";
    public const string PROPERTY_OPTION_MONITORING_ENABLED = "DeviceMonitoringOptionEnabled";
    public const string PROPERTY_DISPLAY_DIMMING_ENABLED = "DeviceDisplayDimmingEnabled";
    public const string PROPERTY_DISPLAY_DIMMING_TIMEOUT = "DeviceDisplayDimmingTimeout";
    public const string PROPERTY_OPTION_TSI4000PROTOCOL_ENABLED = "DeviceTSI4000ProtocolOptionEnabled";
    public const string PROPERTY_RS232_PROTOCOL = "DeviceRS232Protocol";
    public const string PROPERTY_OPTION_FLOWLAB_ENABLED = "DeviceFlowLabOptionEnabled";
    public const string PROPERTY_RESPIRATORY_PRESSURE_SOURCE = "DeviceRespiratoryPressureSource";

    /// <summary>
    /// These are message ids, and Serialize writes one first in every outgoing message. Id 0
    /// carries no payload and asks the device for its settings.
    /// </summary>
    private const uint VM_REQUEST_SETTINGS = 0;
    private const uint VM_SCALE_X_AXIS = 0x0FB1;
    private const uint VM_ANALOG_OUT1_VALUEMODEL_ID = 0x0FB4;
    private const uint VM_ANALOG_OUT2_VALUEMODEL_ID = 0x0FB5;
    /// <summary>
    /// One id serves both owner texts. The selector byte that follows it in the payload tells
    /// company (0x00) from name (0x01).
    /// </summary>
    private const uint VM_OWNER_DETAILS = 0x0FA9;
    private const byte OWNER_DETAILS_COMPANY = 0x00;
    private const byte OWNER_DETAILS_NAME = 0x01;
    private const uint VM_ETHERNET_IP_MODE = 0x0BC7;
    private const uint VM_SCREEN_ROTATION_LOCKED = 0x0FB6;
    private const uint VM_PRESSURE_COMPENSATION_TYPE = 0x0FB9;
    private const uint VM_FILTER_TYPE = 0x0FB8;
    private const uint VM_TRIGGER_MODE = 0x0FB0;
    private const uint VM_GAS_TYPE = 0x0FAA;
    private const uint VM_VOLUME_STANDARD = 0x0FAB;
    private const uint VM_GAS_TYPE_OXYGENCONCENTRATION = 0x0FAC;
    private const uint VM_HUMIDITY = 0x1778;
    private const uint VM_BASEFLOW_SETTINGS = 0x0FB3;
    private const uint VM_DISPLAY_DIMMING_ENABLED = 0x0FC0;
    private const uint VM_DISPLAY_DIMMING_TIMEOUT = 0x0FC1;
    private const uint VM_RS232_PROTOCOL = 0x0BC0;
    private const uint VM_RESPIRATORY_PRESSURE_SOURCE = 0x0FCF;

    /// <summary>
    /// These are selectors for the shared base-flow id. Serialize writes the selector, then a bool
    /// for 0x00 or a float for any other value.
    /// </summary>
    private const byte BASEFLOW_SETTINGS_ENABLED = 0x00;
    private const byte BASEFLOW_SETTINGS_VALUE = 0x01;

    #endregion

    #region Member-Variables

    /// <summary>
    /// Send uses this to start a transmission of this object's UniqueId.
    /// </summary>
    private readonly RemotingServiceIfc m_remoting;
    /// <summary>
    /// Set at the end of Serialize. Deserialize subtracts it from the current time to log the
    /// round-trip delay.
    /// </summary>
    private DateTime m_timeStampSend;

    /// <summary>
    /// This pending message id and the payload below are shared between Send and Serialize. The
    /// payload's runtime type must match what Serialize's case for that id unboxes, otherwise the
    /// cast throws InvalidCastException.
    /// </summary>
    private uint m_vmToSend;
    private object? m_dataToSend;

    private XAxisScale m_scaleXAxis;
    /// <summary>
    /// These backing fields hold the last values read from the device. Their setters are private,
    /// so the public Send methods never write them; only an incoming record changes them.
    /// </summary>
    private AnalogOutValueModelId m_analogOut1ValueModelId;
    private AnalogOutValueModelId m_analogOut2ValueModelId;
    private string m_ownerName = "";
    private string m_companyName = "";
    private EthernetIpMode m_ethernetIpMode;
    private string m_ethernetIpAddr = "";
    private string m_ethernetSubnetMask = "";
    private bool m_screenRotationLocked;
    private SensorPressureCompensationType m_pressureCompensationType;
    private FilterType m_filterType;
    private TriggerMode m_triggerMode;
    private CitrexGasType m_gasType;
    private VolumeStandard m_volumeStandard;
    private float m_gasTypeOxygenConcentrationPercent;
    private float m_humidityPercent;
    private bool m_baseFlowEnabled;
    private float m_baseFlowValue;
    private bool m_oxygenOptionEnabled;
    private bool m_monitoringOptionEnabled;
    private bool m_tsi4000ProtocolOptionEnabled;
    private CitrexRS232Protocol m_rs232Protocol;
    private bool m_flowLabOptionEnabled;
    private CitrexVentilationParameterPressureSource m_ventilationParameterPressureSource;

    #endregion

    #region Events

    #region PropertyChanged

    /// <summary>
    /// Raised once for each property whose value changed, during Deserialize.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Runs synchronously on whatever thread invokes the setter.
    /// </summary>
    protected virtual void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Keeps the remoting service that Send uses to trigger transmission.
    /// </summary>
    public DeviceConfigRemoteObject(RemotingServiceIfc remoting)
        : base(5)
    {
        m_remoting = remoting;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Every property below follows the same pattern. The private setter compares with the stored
    /// value and raises PropertyChanged only when the value differs, so re-reading an identical
    /// record notifies nobody.
    /// </summary>
    public AnalogOutValueModelId DeviceAnalogOut1ValueModelId
    {
        get
        {
            return m_analogOut1ValueModelId;
        }
        private set
        {
            if (m_analogOut1ValueModelId != value)
            {
                m_analogOut1ValueModelId = value;
                NotifyPropertyChanged(PROPERTY_ANALOG_OUT1_VM_ID);
            }
        }
    }

    public AnalogOutValueModelId DeviceAnalogOut2ValueModelId
    {
        get
        {
            return m_analogOut2ValueModelId;
        }
        private set
        {
            if (m_analogOut2ValueModelId != value)
            {
                m_analogOut2ValueModelId = value;
                NotifyPropertyChanged(PROPERTY_ANALOG_OUT2_VM_ID);
            }
        }
    }

    public string DeviceOwnerName
    {
        get
        {
            return m_ownerName;
        }
        private set
        {
            if (m_ownerName != value)
            {
                m_ownerName = value;
                NotifyPropertyChanged(PROPERTY_OWNER_NAME);
            }
        }
    }

    public string DeviceCompanyName
    {
        get
        {
            return m_companyName;
        }
        private set
        {
            if (m_companyName != value)
            {
                m_companyName = value;
                NotifyPropertyChanged(PROPERTY_COMPANY_NAME);
            }
        }
    }

    public bool DeviceScreenRotationLocked
    {
        get
        {
            return m_screenRotationLocked;
        }
        private set
        {
            if (m_screenRotationLocked != value)
            {
                m_screenRotationLocked = value;
                NotifyPropertyChanged(PROPERTY_SCREEN_ROTATION_LOCKED);
            }
        }
    }

    public SensorPressureCompensationType DevicePressureCompensationType
    {
        get
        {
            return m_pressureCompensationType;
        }
        private set
        {
            if (m_pressureCompensationType != value)
            {
                m_pressureCompensationType = value;
                NotifyPropertyChanged(PROPERTY_PRESSURE_COMPENSATION_TYPE);
            }
        }
    }

    public FilterType DeviceFilterType
    {
        get
        {
            return m_filterType;
        }
        private set
        {
            if (m_filterType != value)
            {
                m_filterType = value;
                NotifyPropertyChanged(PROPERTY_FILTER_TYPE);
            }
        }
    }

    public TriggerMode DeviceTriggerMode
    {
        get
        {
            return m_triggerMode;
        }
        private set
        {
            if (m_triggerMode != value)
            {
                m_triggerMode = value;
                NotifyPropertyChanged(PROPERTY_TRIGGER_MODE);
            }
        }
    }

    public CitrexGasType DeviceGasType
    {
        get
        {
            return m_gasType;
        }
        private set
        {
            if (m_gasType != value)
            {
                m_gasType = value;
                NotifyPropertyChanged(PROPERTY_GAS_TYPE);
            }
        }
    }

    public VolumeStandard DeviceVolumeStandard
    {
        get
        {
            return m_volumeStandard;
        }
        private set
        {
            if (m_volumeStandard != value)
            {
                m_volumeStandard = value;
                NotifyPropertyChanged(PROPERTY_VOLUME_STANDARD);
            }
        }
    }

    public float DeviceGasTypeOxygenConcentration
    {
        get
        {
            return m_gasTypeOxygenConcentrationPercent;
        }
        private set
        {
            // float.Equals treats NaN as equal to NaN, whereas != would report NaN as always
            // different. So a repeated NaN does not raise the event again, and the same holds for
            // the other float properties.
            if (!m_gasTypeOxygenConcentrationPercent.Equals(value))
            {
                m_gasTypeOxygenConcentrationPercent = value;
                NotifyPropertyChanged(PROPERTY_GASTYPE_OXYGENCONCENTRATION);
            }
        }
    }

    public float DeviceHumidity
    {
        get
        {
            return m_humidityPercent;
        }
        private set
        {
            if (!m_humidityPercent.Equals(value))
            {
                m_humidityPercent = value;
                NotifyPropertyChanged(PROPERTY_HUMIDITY);
            }
        }
    }

    public bool DeviceBaseFlowEnabled
    {
        get
        {
            return m_baseFlowEnabled;
        }
        private set
        {
            if (m_baseFlowEnabled != value)
            {
                m_baseFlowEnabled = value;
                NotifyPropertyChanged(PROPERTY_BASEFLOW_ENABLED);
            }
        }
    }

    public float DeviceBaseFlowValue
    {
        get
        {
            return m_baseFlowValue;
        }
        private set
        {
            if (!m_baseFlowValue.Equals(value))
            {
                m_baseFlowValue = value;
                NotifyPropertyChanged(PROPERTY_BASEFLOW_VALUE);
            }
        }
    }

    public bool DeviceOxygenOptionEnabled
    {
        get
        {
            return m_oxygenOptionEnabled;
        }
        private set
        {
            if (m_oxygenOptionEnabled != value)
            {
                m_oxygenOptionEnabled = value;
                NotifyPropertyChanged(PROPERTY_OPTION_OXYGEN_ENABLED);
            }
        }
    }

    public bool DeviceMonitoringOptionEnabled
    {
        get
        {
            return m_monitoringOptionEnabled;
        }
        private set
        {
            if (m_monitoringOptionEnabled != value)
            {
                m_monitoringOptionEnabled = value;
                NotifyPropertyChanged(PROPERTY_OPTION_MONITORING_ENABLED);
            }
        }
    }

    public bool DeviceTSI4000ProtocolOptionEnabled
    {
        get
        {
            return m_tsi4000ProtocolOptionEnabled;
        }
        private set
        {
            if (m_tsi4000ProtocolOptionEnabled != value)
            {
                m_tsi4000ProtocolOptionEnabled = value;
                NotifyPropertyChanged(PROPERTY_OPTION_TSI4000PROTOCOL_ENABLED);
            }
        }
    }

    public CitrexRS232Protocol DeviceRS232Protocol
    {
        get
        {
            return m_rs232Protocol;
        }
        private set
        {
            if (m_rs232Protocol != value)
            {
                m_rs232Protocol = value;
                NotifyPropertyChanged(PROPERTY_RS232_PROTOCOL);
            }
        }
    }

    public bool DeviceFlowLabOptionEnabled
    {
        get
        {
            return m_flowLabOptionEnabled;
        }
        private set
        {
            if (m_flowLabOptionEnabled != value)
            {
                m_flowLabOptionEnabled = value;
                NotifyPropertyChanged(PROPERTY_OPTION_FLOWLAB_ENABLED);
            }
        }
    }

    public CitrexVentilationParameterPressureSource DeviceVentilationParameterPressureSource
    {
        get
        {
            return m_ventilationParameterPressureSource;
        }
        private set
        {
            if (m_ventilationParameterPressureSource != value)
            {
                m_ventilationParameterPressureSource = value;
                NotifyPropertyChanged(PROPERTY_RESPIRATORY_PRESSURE_SOURCE);
            }
        }
    }

    /// <summary>
    /// Serialize clears this at the start of every outgoing message, including set messages, and
    /// Deserialize sets it only after the last field is read.
    /// </summary>
    public bool SettingsReceived { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Serialize writes only id 0 for this request, and the device's reply is parsed by
    /// Deserialize.
    /// </summary>
    public void RequestSettings()
    {
        Send(VM_REQUEST_SETTINGS, null);
    }

    /// <summary>
    /// The comparison uses the cached device value, which changes only when a record arrives. Two
    /// identical calls before a reply therefore both send.
    /// </summary>
    public void SendAnalogOut1ValueModelId(AnalogOutValueModelId newValue)
    {
        if (newValue != DeviceAnalogOut1ValueModelId)
        {
            // set value if different
            Send(VM_ANALOG_OUT1_VALUEMODEL_ID, newValue);
        }
    }

    public void SendAnalogOut2ValueModelId(AnalogOutValueModelId newValue)
    {
        if (newValue != DeviceAnalogOut2ValueModelId)
        {
            // set value if different
            Send(VM_ANALOG_OUT2_VALUEMODEL_ID, newValue);
        }
    }

    /// <summary>
    /// Calling Equals on the argument means a null name throws NullReferenceException. The payload
    /// is the selector byte 0x01 followed by the text, which Serialize packs into a fixed 20-byte
    /// field.
    /// </summary>
    public void SendOwnerName(string newOwnerName)
    {
        if (!newOwnerName.Equals(DeviceOwnerName))
        {
            // set value if different
            List<object> toSend = new();
            toSend.Add(OWNER_DETAILS_NAME);
            toSend.Add(newOwnerName);
            Send(VM_OWNER_DETAILS, toSend);
        }
    }

    /// <summary>
    /// Same layout as the owner name, but with selector 0x00. A null argument throws for the same
    /// reason.
    /// </summary>
    public void SendOwnerCompany(string newCompanyName)
    {
        if (!newCompanyName.Equals(DeviceCompanyName))
        {
            // set value if different
            List<object> toSend = new();
            toSend.Add(OWNER_DETAILS_COMPANY);
            toSend.Add(newCompanyName);
            Send(VM_OWNER_DETAILS, toSend);
        }
    }

    public void SendScreenRotationLocked(bool newValue)
    {
        if (newValue != DeviceScreenRotationLocked)
        {
            // set value if different
            Send(VM_SCREEN_ROTATION_LOCKED, newValue);
        }
    }

    public void SendPressureCompensationType(SensorPressureCompensationType newValue)
    {
        if (newValue != DevicePressureCompensationType)
        {
            // set value if different
            Send(VM_PRESSURE_COMPENSATION_TYPE, newValue);
        }
    }

    public void SendFilterType(FilterType newValue)
    {
        if (newValue != DeviceFilterType)
        {
            // set value if different
            Send(VM_FILTER_TYPE, newValue);
        }
    }

    /// <summary>
    /// AutoTrigger is never sent, even when it differs from the device value, and the call returns
    /// silently.
    /// </summary>
    public void SendTriggerMode(TriggerMode newValue)
    {
        if (newValue != DeviceTriggerMode && newValue != TriggerMode.AutoTrigger)
        {
            // set value if different and not auto
            Send(VM_TRIGGER_MODE, newValue);
        }
    }

    public void SendGasType(CitrexGasType newGasType)
    {
        if (newGasType != DeviceGasType)
        {
            // set value if different
            Send(VM_GAS_TYPE, newGasType);
        }
    }

    /// <summary>
    /// Only values whose numeric value is at most 16 are sent. For example, a value of 17 is
    /// dropped without any error.
    /// </summary>
    public void SendVolumeStandard(VolumeStandard newValue)
    {
        if (newValue != DeviceVolumeStandard && (int)newValue <= 16)
        {
            // set value if different and supported
            Send(VM_VOLUME_STANDARD, newValue);
        }
    }

    public void SendGasTypeOxygenConcentration(float newValue)
    {
        if (!newValue.Equals(DeviceGasTypeOxygenConcentration))
        {
            // set value if different
            Send(VM_GAS_TYPE_OXYGENCONCENTRATION, newValue);
        }
    }

    public void SendHumidity(float newValue)
    {
        if (!newValue.Equals(DeviceHumidity))
        {
            // set value if different
            Send(VM_HUMIDITY, newValue);
        }
    }

    /// <summary>
    /// The payload list holds the byte selector 0x00 followed by a boxed bool. Serialize relies on
    /// the selector being a boxed byte so that it can unbox it.
    /// </summary>
    public void SendBaseFlowEnabled(bool newBaseFlowEnabled)
    {
        if (newBaseFlowEnabled != DeviceBaseFlowEnabled)
        {
            List<object> dataToSend = new()
            {
                BASEFLOW_SETTINGS_ENABLED,
                newBaseFlowEnabled
            };
            Send(VM_BASEFLOW_SETTINGS, dataToSend);
        }
    }

    /// <summary>
    /// The payload holds selector 0x01 followed by a boxed float, and Serialize writes the float
    /// because the selector is not 0x00.
    /// </summary>
    public void SendBaseFlowValue(float newBaseFlowValue)
    {
        if (!newBaseFlowValue.Equals(DeviceBaseFlowValue))
        {
            List<object> dataToSend = new()
            {
                BASEFLOW_SETTINGS_VALUE,
                newBaseFlowValue
            };
            Send(VM_BASEFLOW_SETTINGS, dataToSend);
        }
    }

    /// <summary>
    /// Sent as a single byte by Serialize.
    /// </summary>
    public void SendRS232Protocol(CitrexRS232Protocol rs232Protocol)
    {
        if (rs232Protocol != DeviceRS232Protocol)
        {
            Send(VM_RS232_PROTOCOL, rs232Protocol);
        }
    }

    /// <summary>
    /// Sent as a single byte. The device reports this value back only when its record carries the
    /// optional last field.
    /// </summary>
    public void SendVentilationParameterPressureSource(CitrexVentilationParameterPressureSource newVentilationParameterPressureSource)
    {
        if (newVentilationParameterPressureSource != DeviceVentilationParameterPressureSource)
        {
            Send(VM_RESPIRATORY_PRESSURE_SOURCE, newVentilationParameterPressureSource);
        }
    }

    /// <summary>
    /// Writes one outgoing message from the pending id and payload. Ids with no dedicated Send
    /// method here (x-axis scale, ethernet, display dimming) are still handled because the public
    /// Send accepts any id.
    /// </summary>
    protected override bool Serialize(Serializer serializer)
    {
        // Used only to choose the debug message; the method always returns true.
        bool isSettingsRequest = false;

        // the settings are received again
        SettingsReceived = false;

        // copy needed information
        uint vmToSend = m_vmToSend;
        // Both fields are read once at the start, so the rest of the method works on a consistent
        // pair.
        object? dataToSend = m_dataToSend;

        // write message type
        serializer.Push(vmToSend);

        switch (vmToSend)
        {
            case VM_REQUEST_SETTINGS:
                // request values
                isSettingsRequest = true;
                break;
            case VM_SCALE_X_AXIS:
                {
                    // The payload is unboxed to the enum and narrowed to one byte. A payload of
                    // any other boxed type throws.
                    byte data = (byte)(XAxisScale)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_ANALOG_OUT1_VALUEMODEL_ID:
            case VM_ANALOG_OUT2_VALUEMODEL_ID:
                {
                    // Written as a four-byte unsigned value.
                    uint data = (uint)(AnalogOutValueModelId)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_OWNER_DETAILS:
                {
                    var values = (List<object>)dataToSend!;
                    // The selector must have been boxed as a byte; a boxed int in this slot would
                    // throw on unboxing.
                    byte select = (byte)values[0];
                    char[] text = ((string)values[1]).ToCharArray();
                    serializer.Push(select);
                    // Always writes exactly 20 bytes after the selector. Longer text is cut after
                    // 20 characters, and shorter text is padded with zero bytes. For example,
                    // "Lab" becomes 'L','a','b' and then 17 zeros.
                    for (int i = 0; i < 20; i++)
                    {
                        if (i < text.Length)
                        {
                            // The cast keeps only the low 8 bits of each UTF-16 character. 'é'
                            // (U+00E9) stays 0xE9, but U+20AC becomes 0xAC.
                            serializer.Push((byte)text[i]);
                        }
                        else
                        {
                            serializer.Push((byte)0);
                        }
                    }
                    break;
                }
            case VM_ETHERNET_IP_MODE:
                {
                    // The payload must be a list of the mode, the address string and the mask
                    // string, in that order.
                    var values = (List<object>)dataToSend!;

                    // write mode
                    byte mode = (byte)(EthernetIpMode)values[0];
                    serializer.Push(mode);

                    // write ip address
                    uint ipAddress = BitConverter.ToUInt32(System.Net.IPAddress.Parse((string)values[1]).GetAddressBytes(), 0);
                    serializer.Push(ipAddress);

                    // write network mask
                    uint networkMask = BitConverter.ToUInt32(System.Net.IPAddress.Parse((string)values[2]).GetAddressBytes(), 0);
                    // The mask is converted the same way as the address.
                    serializer.Push(networkMask);
                    break;
                }
            case VM_SCREEN_ROTATION_LOCKED:
                {
                    bool data = (bool)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_PRESSURE_COMPENSATION_TYPE:
                {
                    byte data = (byte)(SensorPressureCompensationType)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_FILTER_TYPE:
                {
                    byte data = (byte)(FilterType)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_TRIGGER_MODE:
                {
                    byte data = (byte)(TriggerMode)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_GAS_TYPE:
                {
                    byte data = (byte)(CitrexGasType)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_VOLUME_STANDARD:
                {
                    byte data = (byte)(VolumeStandard)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_GAS_TYPE_OXYGENCONCENTRATION:
            case VM_HUMIDITY:
                {
                    // The payload must be a boxed float; a boxed double or int throws on unboxing.
                    float data = (float)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_BASEFLOW_SETTINGS:
                {
                    var values = (List<object>)dataToSend!;
                    byte type = (byte)values[0];
                    serializer.Push(type);
                    // The payload's second element is a bool only for the enabled selector; every
                    // other selector value is read as a float.
                    if (type == BASEFLOW_SETTINGS_ENABLED)
                    {
                        bool data = (bool)values[1];
                        serializer.Push(data);
                    }
                    else
                    {
                        float data = (float)values[1];
                        serializer.Push(data);
                    }
                    break;
                }
            case VM_DISPLAY_DIMMING_ENABLED:
                {
                    bool data = (bool)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_DISPLAY_DIMMING_TIMEOUT:
                {
                    // The payload must be a boxed uint exactly; a boxed int literal would throw
                    // here.
                    var data = (uint)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_RS232_PROTOCOL:
                {
                    byte data = (byte)(CitrexRS232Protocol)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            case VM_RESPIRATORY_PRESSURE_SOURCE:
                {
                    byte data = (byte)(CitrexVentilationParameterPressureSource)dataToSend!;
                    serializer.Push(data);
                    break;
                }
            // An unknown id produces a message that contains only the id.
            default:
                break;
        }

        // Recorded only after the payload has been written, so the delay logged by Deserialize
        // measures from this point.
        m_timeStampSend = DateTime.UtcNow;
        if (isSettingsRequest)
        {
            DebugOutput.WriteDebugMessage("device settings requested..", DebugLevel.Detail);
        }
        else
        {
            DebugOutput.WriteDebugMessage($"device settings {vmToSend} sent..", DebugLevel.Detail);
        }

        // The debug choice above does not affect the result.
        return true;
    }

    /// <summary>
    /// Parses the device's full settings record, whatever message was sent before it. Every field
    /// must be popped in the device's order, including the ignored ones, because skipping a Pop
    /// would shift every later field. Only the last Pop's result is checked.
    /// </summary>
    protected override void Deserialize(Serializer serializer)
    {
        byte byteData;
        uint uintData;
        bool boolData;
        float floatData;

        // If nothing has been serialized yet, the timestamp is DateTime's default value, so the
        // logged delay is very large.
        TimeSpan delay = DateTime.UtcNow - m_timeStampSend;
        DebugOutput.WriteDebugMessage($"..device settings received ({delay.TotalMilliseconds}ms)", DebugLevel.Detail);

        // x axis scale - ignored
        serializer.Pop(out byteData);

        // Each analog output id arrives as four bytes and is cast to the enum without a range
        // check.
        serializer.Pop(out uintData);
        DeviceAnalogOut1ValueModelId = (AnalogOutValueModelId)uintData;

        serializer.Pop(out uintData);
        DeviceAnalogOut2ValueModelId = (AnalogOutValueModelId)uintData;

        // get owner name
        System.Text.StringBuilder sb = new();
        // Reads exactly 20 bytes. Zero bytes are dropped wherever they appear, so bytes 'A',0,'B'
        // yield "AB". Every other byte becomes the character with the same code, from 0 to 255.
        for (byte ii = 20; ii > 0; --ii)
        {
            serializer.Pop(out byteData);
            if (byteData != 0)
            {
                sb.Append((char)byteData);
            }
        }
        DeviceOwnerName = sb.ToString();

        // get company name
        sb = new();
        // The company name uses the same 20-byte field and the same handling of zero bytes.
        for (byte ii = 20; ii > 0; --ii)
        {
            serializer.Pop(out byteData);
            if (byteData != 0)
            {
                sb.Append((char)byteData);
            }
        }
        DeviceCompanyName = sb.ToString();

        // ethernet settings - ignored
        serializer.Pop(out byteData);
        // The address and mask are popped only to advance past them, and their values are
        // discarded.
        serializer.Pop(out uintData);
        serializer.Pop(out uintData);

        serializer.Pop(out boolData);
        DeviceScreenRotationLocked = boolData;

        serializer.Pop(out byteData);
        // Bytes from the device are cast to enums unchecked, so an undefined value is stored as
        // is.
        DevicePressureCompensationType = (SensorPressureCompensationType)byteData;

        serializer.Pop(out byteData);
        DeviceFilterType = (FilterType)byteData;

        serializer.Pop(out byteData);
        DeviceTriggerMode = (TriggerMode)byteData;

        serializer.Pop(out byteData);
        DeviceGasType = (CitrexGasType)byteData;

        serializer.Pop(out byteData);
        DeviceVolumeStandard = (VolumeStandard)byteData;

        serializer.Pop(out floatData);
        DeviceGasTypeOxygenConcentration = floatData;

        serializer.Pop(out floatData);
        DeviceHumidity = floatData;

        serializer.Pop(out boolData);
        DeviceBaseFlowEnabled = boolData;

        serializer.Pop(out floatData);
        DeviceBaseFlowValue = floatData;

        serializer.Pop(out boolData);
        DeviceOxygenOptionEnabled = boolData;

        serializer.Pop(out boolData);
        DeviceMonitoringOptionEnabled = boolData;

        // display dimming - ignored
        serializer.Pop(out boolData);
        // The dimming timeout is consumed to keep the read position aligned.
        serializer.Pop(out uintData);

        serializer.Pop(out boolData);
        DeviceTSI4000ProtocolOptionEnabled = boolData;

        serializer.Pop(out byteData);
        DeviceRS232Protocol = (CitrexRS232Protocol)byteData;

        serializer.Pop(out boolData);
        DeviceFlowLabOptionEnabled = boolData;

        // The final field may be absent. When Pop reports failure, the property keeps its previous
        // value.
        if (serializer.Pop(out byteData))
        {
            DeviceVentilationParameterPressureSource = (CitrexVentilationParameterPressureSource)byteData;
        }

        // Set after every property has been updated, so code that polls this flag sees the
        // complete record.
        SettingsReceived = true;
    }

    /// <summary>
    /// Public entry point for any id and payload pair. No validation happens here, so the caller
    /// must supply the payload type that Serialize's case for that id expects.
    /// </summary>
    public void Send(uint vmToSend, object? dataToSend)
    {
        m_vmToSend = vmToSend;
        // Overwrites whatever pair was stored before.
        m_dataToSend = dataToSend;

        // send settings to the device
        m_remoting.Send(UniqueId);
    }

    #endregion
}
