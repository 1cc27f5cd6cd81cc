namespace WelvirelUsbProtocol.Citrex
{
    /// <summary>
    /// The values the Citrex sends at the fast data rate.
    /// </summary>
    public class CitrexFastData
    {
        public float Flow { get; set; }
        public float RawPressureDiffFlow { get; set; }
        public float PressureDiff { get; set; }
        public float PressureChannel { get; set; }
        public float PressureHigh { get; set; }
        public float Volume { get; set; }
    }
}
