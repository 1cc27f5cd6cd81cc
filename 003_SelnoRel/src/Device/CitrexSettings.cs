/*
 * Holds the settings and data of a Citrex device in a form a view can bind to: lists of enum names
 * from the protocol library for choice lists, the trigger and device config remote objects, the
 * AllData and FastData snapshots, and a flag that shows or hides the trigger settings. Each
 * settable property stores the new value and raises PropertyChanged with its own name, so bound
 * controls read it again. Nothing in the class reaches the device; values change only through the
 * setters.
 */
using peldedex.WelvirelUsbProtocol;
using EnumIdentifiers = peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace SelnoRel.Device {
  public class CitrexSettings : INotifyPropertyChanged {
    #region Properties

    #region Enumerations
    /// <summary>
    /// Enum.GetNames builds a fresh string array on every get, so each binding gets its own copy;
    /// both analog outputs offer the same AnalogOutValueModelId choices.
    /// </summary>
    public IEnumerable<string> CitrexAnalogOut1ValueModelId => Enum.GetNames(typeof(EnumIdentifiers.AnalogOutValueModelId));
    public IEnumerable<string> CitrexAnalogOut2ValueModelId => Enum.GetNames(typeof(EnumIdentifiers.AnalogOutValueModelId));
    public IEnumerable<string> CitrexEthernetIpMode => Enum.GetNames(typeof(EnumIdentifiers.EthernetIpMode));
    public IEnumerable<string> CitrexVentilationParameterPressureSource => Enum.GetNames(typeof(EnumIdentifiers.CitrexVentilationParameterPressureSource));
    public IEnumerable<string> CitrexFilterType => Enum.GetNames(typeof(EnumIdentifiers.FilterType));
    public IEnumerable<string> CitrexVolumeStandard => Enum.GetNames(typeof(EnumIdentifiers.VolumeStandard));
    public IEnumerable<string> CitrexGasType => Enum.GetNames(typeof(EnumIdentifiers.CitrexGasType));
    public IEnumerable<string> CitrexPressureCompensationType => Enum.GetNames(typeof(EnumIdentifiers.SensorPressureCompensationType));
    public IEnumerable<string> CitrexRS232Protocol => Enum.GetNames(typeof(EnumIdentifiers.CitrexRS232Protocol));
    public IEnumerable<string> CitrexTriggerMode => Enum.GetNames(typeof(EnumIdentifiers.TriggerMode));
    public IEnumerable<string> CitrexTriggerSource => Enum.GetNames(typeof(EnumIdentifiers.TriggerSource));
    /// <summary>
    /// Start and end of the trigger share the TriggerEdge and TriggerSignal enums, so both pairs of
    /// lists hold identical names.
    /// </summary>
    public IEnumerable<string> CitrexTriggerStartEdge => Enum.GetNames(typeof(EnumIdentifiers.TriggerEdge));
    public IEnumerable<string> CitrexTriggerStartSignal => Enum.GetNames(typeof(EnumIdentifiers.TriggerSignal));
    public IEnumerable<string> CitrexTriggerEndEdge => Enum.GetNames(typeof(EnumIdentifiers.TriggerEdge));
    public IEnumerable<string> CitrexTriggerEndSignal => Enum.GetNames(typeof(EnumIdentifiers.TriggerSignal));
    #endregion

    #region Citrex AllData
    // Backing field for ViewModel property CitrexAllData.
    private WelvirelUsbProtocol.Citrex.CitrexAllData m_CitrexAllData = new();
    #endregion
   
    #region CitrexFastData
    // Backing field for ViewModel property CitrexFastData.
    private WelvirelUsbProtocol.Citrex.CitrexFastData m_CitrexFastData = new();
    #endregion

    #region Visibility
    // Backing field for ViewModel property IsVisibleCitrexTriggerSetting.
    private Visibility m_IsVisibleCitrexTriggerSetting = Visibility.Visible;

    /// <summary>
    /// Make TriggerSetting visible or not.
    /// </summary>
    public Visibility IsVisibleCitrexTriggerSetting {
      get => m_IsVisibleCitrexTriggerSetting;
      // This setter raises the event even when the same Visibility is assigned again, unlike the
      // setters below.
      set {
        m_IsVisibleCitrexTriggerSetting = value;
        NotifyPropertyChanged("IsVisibleCitrexTriggerSetting");
      }
    }
    #endregion

    #region ConfigRemoteObject
    // Backing field for ViewModel property CitrexTriggerConfigRemoteObject.
    private TriggerConfigRemoteObject m_CitrexTriggerConfigRemoteObject;
    // Backing field for ViewModel property CitrexDeviceConfigRemoteObject.
    private DeviceConfigRemoteObject m_CitrexDeviceConfigRemoteObject;

    /// <summary>
    /// Represents the TriggerConfig remote object of the device.
    /// </summary>
    public TriggerConfigRemoteObject CitrexTriggerConfigRemoteObject {
      // The backing field is never initialised, so this returns null until a remote object is
      // first assigned.
      get => m_CitrexTriggerConfigRemoteObject;
      set {
        // When != finds the new value equal to the current one, no event is raised and bound views
        // are not refreshed.
        if (m_CitrexTriggerConfigRemoteObject != value) {
          m_CitrexTriggerConfigRemoteObject = value;
          NotifyPropertyChanged("CitrexTriggerConfigRemoteObject");
        }
      }
    }

    public DeviceConfigRemoteObject CitrexDeviceConfigRemoteObject {
      get => m_CitrexDeviceConfigRemoteObject;
      set {
        if (m_CitrexDeviceConfigRemoteObject != value) {
          m_CitrexDeviceConfigRemoteObject = value;
          NotifyPropertyChanged("CitrexDeviceConfigRemoteObject");
        }
      }
    }
    #endregion

    /// <summary>
    /// Starts as an empty CitrexAllData from new(), so a binding never reads null here before the
    /// first data arrives.
    /// </summary>
    public WelvirelUsbProtocol.Citrex.CitrexAllData CitrexAllData {
      get => m_CitrexAllData;
      set {
        if (m_CitrexAllData != value) {
          m_CitrexAllData = value;
          NotifyPropertyChanged("CitrexAllData");
        }
      }
    }

    public WelvirelUsbProtocol.Citrex.CitrexFastData CitrexFastData {
      get => m_CitrexFastData;
      set {
        if (m_CitrexFastData != value) {
          m_CitrexFastData = value;
          NotifyPropertyChanged("CitrexFastData");
        }
      }
    }

    #endregion

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// The name passed in must match the property name exactly, or a bound view won't update; with
    /// no subscribers, ?. skips the call.
    /// </summary>
    protected virtual void NotifyPropertyChanged(string propertyName) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }
}
