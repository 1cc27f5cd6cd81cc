/*
 * Groups the PF300Pro and Citrex settings objects under one object. Both are settable properties
 * that are null until assigned, and setting them raises no change notification.
 */
using SelnoRel.Device;

namespace SelnoRel
{
    public class DeviceSettings : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Pf300ProSettings Pf300ProSettings { get; set; }
        public CitrexSettings CitrexSettings { get; set; }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
        }
    }
}
