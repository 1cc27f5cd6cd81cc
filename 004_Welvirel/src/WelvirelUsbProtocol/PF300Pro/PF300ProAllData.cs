/*
 * Holds one complete PF300Pro measurement snapshot as settable floats, with no checks on any
 * value. The seven fast values, among them UltraLowFlow and separate low and high differential
 * pressures, are inherited from PF300ProFastData, so one object carries both sets.
 */
namespace WelvirelUsbProtocol.PF300Pro
{
    /// <summary>
    /// The full PF300Pro measurement set in display units: the fast values followed by the rest.
    /// </summary>
    public class PF300ProAllData : PF300ProFastData
    {
        public float Oxygen { get; set; }
        public float Humidity { get; set; }
        public float Temperature { get; set; }
        public float PressureAmbient { get; set; }
        public float InspTime { get; set; }
        public float ExpTime { get; set; }
        public float IToE { get; set; }
        public float BreathRate { get; set; }
        public float Vti { get; set; }
        public float Vte { get; set; }
        public float Vi { get; set; }
        public float Ve { get; set; }
        public float PeakPressure { get; set; }
        public float MeanPressure { get; set; }
        public float PeepOverCpap { get; set; }
        public float TiOverTcycle { get; set; }
        public float PeakFlowInsp { get; set; }
        public float PeakFlowExp { get; set; }
        public float PlateauPressure { get; set; }
        public float Compliance { get; set; }
        public float InspiratoryPositiveAirwayPressure { get; set; }
        /// <summary>
        /// TiHold, TeHold and RatioTp are the only values in this list beyond CitrexAllData's; all
        /// the others match it by name.
        /// </summary>
        public float TiHold { get; set; }
        public float TeHold { get; set; }
        public float RatioTp { get; set; }
        /// <summary>
        /// These seven gas values repeat the properties of PF300ProIrmaData, so a full snapshot
        /// also holds the Irma readings.
        /// </summary>
        public float IrmaN2O { get; set; }
        public float IrmaCO2 { get; set; }
        public float IrmaHalothane { get; set; }
        public float IrmaEnflurane { get; set; }
        public float IrmaIsoflurane { get; set; }
        public float IrmaSevoflurane { get; set; }
        public float IrmaDesflurane { get; set; }
    }
}
