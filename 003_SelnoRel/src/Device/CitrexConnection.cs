using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using peldedex.WelvirelUsbProtocol;

namespace SelnoRel.Device {
  /// <summary>
  /// State is static, so all instances and the static methods share one device list and one Citrex
  /// object.
  /// </summary>
  public class CitrexConnection : INotifyPropertyChanged {
    // static List of all connected Citrex Devices.
    private static IEnumerable<string> m_citrexDevices = new List<string>();
    // static connection object.
    private static Citrex m_Citrex = new Citrex();

    public event PropertyChangedEventHandler? PropertyChanged;

    public Citrex Citrex {
      get => m_Citrex;
      set {
        // Replaces the shared object for every caller, but only this instance's listeners are
        // notified.
        m_Citrex = value;
        NotifyPropertyChanged("Citrex");
      }
    }

    /// <summary>
    /// Build a list of the connected Citrex devices.
    /// </summary>
    /// <returns>A list of interface path names.</returns>
    public static IEnumerable<string> GetCitrexDevices() {
      // The try is inside the thread, because an exception on the thread does not reach the
      // caller.
      Thread thread = new(() => {
        try {
          m_citrexDevices = DevicePorts.GetCitrexDevices();
        } catch (Exception e) {
          Debug.WriteLine(e.Message);
        }
      });
      thread.Start();
      // Join blocks the caller until enumeration ends, so the call stays synchronous.
      thread.Join();
      return m_citrexDevices;
    }

    /// <summary>
    /// Set and return the connection to the first Citrex device.
    /// </summary>
    /// <returns><see cref="Citrex"/>.</returns>
    public static Citrex Connect() {
      GetCitrexDevices();
      foreach (var item in m_citrexDevices) {
        // Once one path connects, the remaining paths are skipped, so the first path that connects
        // is the one used.
        if (m_Citrex is not null && !m_Citrex.IsConnected) {
          m_Citrex.Connect(item);
        }
      }
      return m_Citrex;
    }

    /// <summary>
    /// Disconnect the device if one is connected.
    /// </summary>
    public static void Disconnect() {
      try {
        if (m_Citrex is not null && m_Citrex.IsConnected) {
          m_Citrex.Disconnect();
          // Blocks the caller for five seconds after each disconnect.
          Thread.Sleep(5000);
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
