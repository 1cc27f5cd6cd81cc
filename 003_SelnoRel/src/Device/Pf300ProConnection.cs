using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using peldedex.WelvirelUsbProtocol;

namespace SelnoRel.Device {
  /// <summary>
  /// State is static, so all instances and the static methods share one device list and one
  /// FlowAnalyserPro object.
  /// </summary>
  public class Pf300ProConnection : INotifyPropertyChanged {
    // static List of all connected Pf300 Pro Devices.
    private static IEnumerable<string> m_pf300ProDevices = new List<string>();
    // static connection object.
    private static FlowAnalyserPro m_Pf300Pro = new FlowAnalyserPro();

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Get an instance of FlowAnalyserPro.
    /// </summary>
    public FlowAnalyserPro FlowAnalyserPro {
      get => m_Pf300Pro;
      set {
        // Swaps the shared object for all callers, but listeners of other instances hear nothing.
        m_Pf300Pro = value;
        NotifyPropertyChanged("FlowAnalyserPro");
      }
    }

    /// <summary>
    /// Build a list of the connected Pf300 Pro devices.
    /// </summary>
    /// <returns>A list of interface path names.</returns>
    public static IEnumerable<string> GetPf300ProDevices() {
      // The try is inside the thread, because an exception on the thread does not reach the
      // caller.
      Thread thread = new(() => {
        try {
          m_pf300ProDevices = DevicePorts.GetPf300ProDevices();
        } catch (Exception e) {
          Debug.WriteLine(e.Message);
        }
      });
      thread.Start();
      // The caller waits here until the device lookup thread completes.
      thread.Join();
      return m_pf300ProDevices;
    }

    /// <summary>
    /// Set and return the connection to the first PF300/Pro device.
    /// </summary>
    /// <returns><see cref="FlowAnalyserPro"/>.</returns>
    public static FlowAnalyserPro Connect() {
      GetPf300ProDevices();
      foreach (var item in m_pf300ProDevices) {
        // Once IsConnected is true, the remaining paths are skipped, so the first path that
        // connects is kept. With no paths, the unconnected object is returned.
        if (m_Pf300Pro is not null && !m_Pf300Pro.IsConnected) {
          m_Pf300Pro.Connect(item);
        }
      }
      return m_Pf300Pro;
    }

    /// <summary>
    /// Disconnect the device if one is connected.
    /// </summary>
    public static void Disconnect() {
      try {
        if (m_Pf300Pro is not null && m_Pf300Pro.IsConnected) {
          m_Pf300Pro.Disconnect();
        }
      } catch (Exception e) {
        Debug.WriteLine(e.Message);
      }
    }

    #region INotifyPropertyChanged

    protected virtual void NotifyPropertyChanged(string propertyName) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
