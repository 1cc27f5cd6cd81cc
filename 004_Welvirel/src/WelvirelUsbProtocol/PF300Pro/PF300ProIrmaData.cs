namespace WelvirelUsbProtocol.PF300Pro
{
    /// <summary>
    /// The anesthetic gas concentrations of the PF300Pro, in percent.
    /// </summary>
    public class PF300ProIrmaData
    {
        public float IrmaN2O { get; set; }
        public float IrmaCO2 { get; set; }
        public float IrmaHalothane { get; set; }
        public float IrmaEnflurane { get; set; }
        public float IrmaIsoflurane { get; set; }
        public float IrmaSevoflurane { get; set; }
        public float IrmaDesflurane { get; set; }
    }
}
