/*
 * Decodes one all-values message into a PF300ProAllData record and raises AllDataHandler with it.
 * The base class is given id 10002, beside 10001 and 10003 in the sibling fast-data and gas-value
 * objects. Deserialize pops 38 floats in a fixed order, scales most of them and passes the record
 * to subscribers. Serialize writes nothing.
 */
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using WelvirelUsbProtocol.PF300Pro;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    public class ValuesAllDataRemoteObject : RemoteObjectAbs
    {
        public delegate void ValueAllDataHandler(object sender, PF300ProAllData allData);

        public event ValueAllDataHandler AllDataHandler;

        public ValuesAllDataRemoteObject() : base(10002)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            // Writes nothing and returns false; this object is only decoded, never sent.
            return false;
        }

        protected override void Deserialize(Serializer serializer)
        {
            // Logging happens only when connection logging is switched on.
            if (DebugOutput.LogDeviceConnection)
                DebugOutput.WriteDebugMessage("AllData received", DebugLevel.Standard);

            // The pop order is the message layout: inserting, removing or reordering a line shifts
            // every later field. Only one Pop result is checked, so the others are used as they
            // come.
            serializer.Pop(out float rawFlow);
            serializer.Pop(out float rawPressureDiffLow);
            serializer.Pop(out float rawPressureDiffHigh);
            serializer.Pop(out float rawPressureChannel);
            serializer.Pop(out float rawPressureHigh);
            serializer.Pop(out float rawVolume);
            serializer.Pop(out float rawUltraLowFlow);
            serializer.Pop(out float rawO2);
            serializer.Pop(out float rawHumidity);
            serializer.Pop(out float rawTemperature);
            serializer.Pop(out float rawPressureAmbient);
            serializer.Pop(out float rawInspTime);
            serializer.Pop(out float rawExpTime);
            serializer.Pop(out float rawIToE);
            serializer.Pop(out float rawBreathRate);
            serializer.Pop(out float rawVti);
            serializer.Pop(out float rawVte);
            serializer.Pop(out float rawVi);
            serializer.Pop(out float rawVe);
            serializer.Pop(out float rawPeakPressure);
            serializer.Pop(out float rawMeanPressure);
            serializer.Pop(out float rawPeepOverCpap);
            serializer.Pop(out float rawTiOverTcycle);
            serializer.Pop(out float rawPeakFlowInsp);
            serializer.Pop(out float rawPeakFlowExp);
            serializer.Pop(out float rawPlateauPressure);
            serializer.Pop(out float rawCompliance);
            // When this Pop reports failure the value is set to NaN, and NaN times 0.01 stays NaN,
            // so subscribers see NaN for this field; the remaining pops still run.
            if (!serializer.Pop(out float rawInspiratoryPositiveAirwayPressure))
                rawInspiratoryPositiveAirwayPressure = float.NaN;
            serializer.Pop(out float rawTiHold);
            serializer.Pop(out float rawTeHold);
            serializer.Pop(out float rawRatioTp);
            serializer.Pop(out float rawIrmaN2O);
            serializer.Pop(out float rawIrmaCO2);
            serializer.Pop(out float rawIrmaHalothane);
            serializer.Pop(out float rawIrmaEnflurane);
            serializer.Pop(out float rawIrmaIsoflurane);
            serializer.Pop(out float rawIrmaSevoflurane);
            serializer.Pop(out float rawIrmaDesflurane);

            // Each raw value is scaled by a fixed factor or offset. Flow, UltraLowFlow, Vi, Ve and
            // the peak flows are multiplied by 60000 (0.0005 gives 30). Pressures are multiplied
            // by 0.01 (250 gives 2.5). PressureHigh is multiplied by 1e-5 (200000 gives 2).
            // Volume, Vti and Vte are multiplied by 1e6 (0.0005 gives 500). Compliance is
            // multiplied by 1e8. The percentage fields are multiplied by 100 (0.21 gives 21).
            // BreathRate is multiplied by 60 (0.25 gives 15). Temperature has 273.15 subtracted
            // (310.15 gives 37). InspTime, ExpTime, IToE, TiHold and TeHold pass through
            // unchanged.
            PF300ProAllData allData = new PF300ProAllData
            {
                Flow = rawFlow * 60000f,
                UltraLowFlow = rawUltraLowFlow * 60000f,
                PressureDiffLow = rawPressureDiffLow * 0.01f,
                PressureDiffHigh = rawPressureDiffHigh * 0.01f,
                PressureChannel = rawPressureChannel * 0.01f,
                PressureHigh = rawPressureHigh * 1e-05f,
                Volume = rawVolume * 1e+06f,
                Oxygen = rawO2 * 100f,
                Humidity = rawHumidity * 100f,
                Temperature = rawTemperature - 273.15f,
                PressureAmbient = rawPressureAmbient * 0.01f,
                InspTime = rawInspTime,
                ExpTime = rawExpTime,
                IToE = rawIToE,
                BreathRate = rawBreathRate * 60f,
                Vti = rawVti * 1e+06f,
                Vte = rawVte * 1e+06f,
                Vi = rawVi * 60000f,
                Ve = rawVe * 60000f,
                PeakPressure = rawPeakPressure * 0.01f,
                MeanPressure = rawMeanPressure * 0.01f,
                PeepOverCpap = rawPeepOverCpap * 0.01f,
                TiOverTcycle = rawTiOverTcycle * 100f,
                PeakFlowInsp = rawPeakFlowInsp * 60000f,
                PeakFlowExp = rawPeakFlowExp * 60000f,
                PlateauPressure = rawPlateauPressure * 0.01f,
                Compliance = rawCompliance * 1e+08f,
                InspiratoryPositiveAirwayPressure = rawInspiratoryPositiveAirwayPressure * 0.01f,
                TiHold = rawTiHold,
                TeHold = rawTeHold,
                RatioTp = rawRatioTp * 100f,
                IrmaN2O = rawIrmaN2O * 100f,
                IrmaCO2 = rawIrmaCO2 * 100f,
                IrmaHalothane = rawIrmaHalothane * 100f,
                IrmaEnflurane = rawIrmaEnflurane * 100f,
                IrmaIsoflurane = rawIrmaIsoflurane * 100f,
                IrmaSevoflurane = rawIrmaSevoflurane * 100f,
                IrmaDesflurane = rawIrmaDesflurane * 100f,
            };
            // Subscribers run synchronously on the thread that called Deserialize; with none
            // attached the record is dropped.
            AllDataHandler?.Invoke(this, allData);
        }
    }
}
