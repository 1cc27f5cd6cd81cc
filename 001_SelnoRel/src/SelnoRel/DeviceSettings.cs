/*
 * Groups the Citrex and PF300 Pro settings objects for binding. Both start as null, and because
 * they are auto-properties, assigning either raises no PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SelnoRel.Device;

namespace SelnoRel
{
    public class DeviceSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public CitrexSettings? CitrexSettings { get; set; }
        public Pf300ProSettings? Pf300ProSettings { get; set; }
        protected virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName: propertyName));
        }
    }
}
