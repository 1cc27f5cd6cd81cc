namespace WelvirelUsbProtocol.PF300Pro
{
    /// <summary>
    /// The values the PF300Pro sends at the fast data rate, in display units.
    /// </summary>
    public class PF300ProFastData
    {
        public float Flow { get; set; }
        public float UltraLowFlow { get; set; }
        public float PressureDiffLow { get; set; }
        public float PressureDiffHigh { get; set; }
        public float PressureChannel { get; set; }
        public float PressureHigh { get; set; }
        public float Volume { get; set; }
    }
}
