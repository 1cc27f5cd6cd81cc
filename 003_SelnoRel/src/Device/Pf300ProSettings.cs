/*
 * Holds the settings and data of a PF300 Pro device in a form a view can bind to: lists of enum
 * names from the protocol library for choice lists, three settings remote objects for device,
 * trigger and measurement, the AllData, FastData and IrmaData snapshots, and a flag that shows or
 * hides the trigger settings. Each settable property stores the new value and raises
 * PropertyChanged with its own name, so bound controls read it again. Nothing in the class reaches
 * the device; values change only through the setters.
 */
using peldedex.WelvirelUsbProtocol;
using EnumIdentifiers = peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace SelnoRel.Device {
  public class Pf300ProSettings : INotifyPropertyChanged {
    #region Properties

    #region Enumerations
    /// <summary>
    /// Each list is rebuilt by Enum.GetNames on every get, returning the names of the library enum
    /// in the order Enum.GetNames gives them.
    /// </summary>
    public IEnumerable<string> DeviceBaseFlowMode => Enum.GetNames(typeof(EnumIdentifiers.BaseFlowMode));
    public IEnumerable<string> DeviceGasType => Enum.GetNames(typeof(EnumIdentifiers.Pf300ProGasType));
    public IEnumerable<string> DeviceVolumeStandard => Enum.GetNames(typeof(EnumIdentifiers.VolumeStandard));
    /// <summary>
    /// Ulf volume standard and gas type use their own Ulf enums, separate from the VolumeStandard
    /// and Pf300ProGasType lists above.
    /// </summary>
    public IEnumerable<string> DeviceUlfVolumeStandard => Enum.GetNames(typeof(EnumIdentifiers.UlfVolumeStandard));
    public IEnumerable<string> DeviceUlfGasType => Enum.GetNames(typeof(EnumIdentifiers.UlfGasType));
    public IEnumerable<string> DeviceVentilationParameterPressureSource => Enum.GetNames(typeof(EnumIdentifiers.Pf300ProVentilationParameterPressureSource));
    public IEnumerable<string> DeviceFilterType => Enum.GetNames(typeof(EnumIdentifiers.FilterType));
    public IEnumerable<string> DeviceRS232Protocol => Enum.GetNames(typeof(EnumIdentifiers.Pf300ProRS232Protocol));
    public IEnumerable<string> DeviceTriggerMode => Enum.GetNames(typeof(EnumIdentifiers.TriggerMode));
    public IEnumerable<string> DeviceTriggerSource => Enum.GetNames(typeof(EnumIdentifiers.TriggerSource));
    /// <summary>
    /// Start and end of the trigger share the TriggerEdge and TriggerSignal enums, so both pairs of
    /// lists hold identical names.
    /// </summary>
    public IEnumerable<string> DeviceTriggerStartEdge => Enum.GetNames(typeof(EnumIdentifiers.TriggerEdge));
    public IEnumerable<string> DeviceTriggerStartSignal => Enum.GetNames(typeof(EnumIdentifiers.TriggerSignal));
    public IEnumerable<string> DeviceTriggerEndEdge => Enum.GetNames(typeof(EnumIdentifiers.TriggerEdge));
    public IEnumerable<string> DeviceTriggerEndSignal => Enum.GetNames(typeof(EnumIdentifiers.TriggerSignal));
    #endregion

    #region PF300ProAllData
    // Backing field for ViewModel property PF300ProAllData.
    private WelvirelUsbProtocol.PF300Pro.PF300ProAllData m_PF300ProAllData = new();
    #endregion

    #region PF300ProFastData
    // Backing field for ViewModel property PF300ProFastData.
    private WelvirelUsbProtocol.PF300Pro.PF300ProFastData m_PF300ProFastData = new();
    #endregion

    #region PF300ProIrmaData
    // Backing field for ViewModel property PF300ProIrmaData.
    private WelvirelUsbProtocol.PF300Pro.PF300ProIrmaData m_PF300ProIrmaData = new();
    #endregion

    #region Visibility
    // Backing field for ViewModel property IsVisibleTriggerSetting.
    private Visibility m_IsVisibleTriggerSetting = Visibility.Visible;

    /// <summary>
    /// Make TriggerSetting visible or not.
    /// </summary>
    public Visibility IsVisibleTriggerSetting {
      get => m_IsVisibleTriggerSetting;
      // This setter raises the event even when the same Visibility is assigned again, unlike the
      // setters below; the field starts as Visible, so trigger settings show until set otherwise.
      set {
        m_IsVisibleTriggerSetting = value;
        NotifyPropertyChanged("IsVisibleTriggerSetting");
      }
    }
    #endregion

    #region SettingsRemoteObjects
    // Backing field for ViewModel property DeviceSettingsRemoteObject.
    private DeviceSettingsRemoteObject m_DeviceSettingsRemoteObject;
    // Backing field for ViewModel property TriggerSettingsRemoteObject.
    private TriggerSettingsRemoteObject m_TriggerSettingsRemoteObject;
    // Backing field for ViewModel property MeasurementSettingsRemoteObject.
    private MeasurementSettingsRemoteObject m_MeasurementSettingsRemoteObject;

    /// <summary>
    /// Represents the DeviceSetting remote object of the device.
    /// </summary>
    public DeviceSettingsRemoteObject DeviceSettingsRemoteObject {
      // All three remote object fields are never initialised, so each getter returns null until
      // its object is first assigned.
      get => m_DeviceSettingsRemoteObject;
      set {
        // When != finds the new value equal to the current one, no event is raised and bound views
        // are not refreshed.
        if (m_DeviceSettingsRemoteObject != value) {
          m_DeviceSettingsRemoteObject = value;
          NotifyPropertyChanged("DeviceSettingsRemoteObject");
        }
      }
    }

    /// <summary>
    /// Represents the TriggerSetting remote object of the device.
    /// </summary>
    public TriggerSettingsRemoteObject TriggerSettingsRemoteObject {
      get => m_TriggerSettingsRemoteObject;
      set {
        if (m_TriggerSettingsRemoteObject != value) {
          m_TriggerSettingsRemoteObject = value;
          NotifyPropertyChanged("TriggerSettingsRemoteObject");
        }
      }
    }

    /// <summary>
    /// Represents the MeasureSetting remote object of the device.
    /// </summary>
    public MeasurementSettingsRemoteObject MeasurementSettingsRemoteObject {
      get => m_MeasurementSettingsRemoteObject;
      set {
        if (m_MeasurementSettingsRemoteObject != value) {
          m_MeasurementSettingsRemoteObject = value;
          NotifyPropertyChanged("MeasurementSettingsRemoteObject");
        }
      }
    }
    #endregion

    /// <summary>
    /// Starts as an empty PF300ProAllData from new(), so a binding never reads null here before the
    /// first data arrives.
    /// </summary>
    public WelvirelUsbProtocol.PF300Pro.PF300ProAllData PF300ProAllData {
      get => m_PF300ProAllData;
      set {
        if (m_PF300ProAllData != value) {
          m_PF300ProAllData = value;
          NotifyPropertyChanged("PF300ProAllData");
        }
      }
    }
    public WelvirelUsbProtocol.PF300Pro.PF300ProFastData PF300ProFastData {
      get => m_PF300ProFastData;
      set {
        if (m_PF300ProFastData != value) {
          m_PF300ProFastData = value;
          NotifyPropertyChanged("PF300ProFastData");
        }
      }
    }
    /// <summary>
    /// Like AllData and FastData, IrmaData starts as an empty instance and is only replaced through
    /// this setter.
    /// </summary>
    public WelvirelUsbProtocol.PF300Pro.PF300ProIrmaData PF300ProIrmaData {
      get => m_PF300ProIrmaData;
      set {
        if (m_PF300ProIrmaData != value) {
          m_PF300ProIrmaData = value;
          NotifyPropertyChanged("PF300ProIrmaData");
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
