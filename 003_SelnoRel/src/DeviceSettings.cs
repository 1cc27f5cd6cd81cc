/*
 * Holds one settings object for each of two device types and raises PropertyChanged with the
 * property name whenever either object is replaced, so bound listeners can refresh.
 */
using SelnoRel.Device;
using System.ComponentModel;

namespace SelnoRel
{
    public class DeviceSettings : INotifyPropertyChanged
    {
        // Declare the event
        public event PropertyChangedEventHandler? PropertyChanged;

        private CitrexSettings m_CitrexSettings = new CitrexSettings();

        public CitrexSettings CitrexSettings
        {
            get => m_CitrexSettings;
            set
            {
                m_CitrexSettings = value;
                // The event fires on every assignment, even when the same instance is assigned
                // again; edits made inside the settings object are not reported by this class.
                NotifyPropertyChanged(nameof(CitrexSettings));
            }
        }
        private Pf300ProSettings m_Pf300ProSettings = new Pf300ProSettings();

        public Pf300ProSettings Pf300ProSettings
        {
            get => m_Pf300ProSettings;
            set
            {
                m_Pf300ProSettings = value;
                NotifyPropertyChanged(nameof(Pf300ProSettings));
            }
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional skips the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DeviceSettings()
        {

            // Nothing can have subscribed during construction, so these setter calls raise no
            // event through the base notifier.
            Pf300ProSettings = new Pf300ProSettings();
            CitrexSettings = new CitrexSettings();
        }
    }
}
