/*
 * Receives the full measurement message. Deserialize pops a fixed sequence of floats, copies them
 * into a new CitrexAllData and passes it to AllDataHandler subscribers. The first twenty-six
 * values are read without checking the Pop result, while the last nine, from the inspiratory
 * pressure through the gas agents, fall back to NaN when Pop returns false. Serialize writes
 * nothing and returns false.
 */
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;
using WelvirelUsbProtocol.Citrex;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects
{
    public class ValuesAllDataRemoteObject : RemoteObjectAbs
    {
        /// <summary>
        /// Raised once per received message with the freshly built data set. Nothing is raised when
        /// no handler is attached, and no values are kept on this object.
        /// </summary>
        public event ValueAllDataHandler AllDataHandler;

        public ValuesAllDataRemoteObject() : base((int)RemoteObjectIDs.RemoteObjectValues)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            // Writes nothing to the serializer and reports false on every call.
            return false;
        }

        protected override void Deserialize(Serializer serializer)
        {
            // Each arrival is logged only while DebugOutput.LogDeviceConnection is set.
            if (DebugOutput.LogDeviceConnection)
            {
                DebugOutput.WriteDebugMessage("AllData received", DebugLevel.Standard);
            }


            //message
            float flow;
            // Pops run in the message's field order and widths, so inserting, removing or
            // reordering one shifts every later value into the wrong field. These reads do not
            // check the Pop result.
            serializer.Pop(out flow);

            float rawFlowPressureDelta;
            serializer.Pop(out rawFlowPressureDelta);

            float differentialPressure;
            serializer.Pop(out differentialPressure);

            float pressureChannel;
            serializer.Pop(out pressureChannel);

            float pressureHigh;
            serializer.Pop(out pressureHigh);
            // The raw high pressure is divided by 1000 before storage, so 2500 becomes 2.5; every
            // other value is stored as received.
            float pressureHighFloat = pressureHigh / 1000f;

            float volume;
            serializer.Pop(out volume);

            float oxygen;
            serializer.Pop(out oxygen);

            float humidity;
            serializer.Pop(out humidity);

            float temperature;
            serializer.Pop(out temperature);

            float ambientPressure;
            serializer.Pop(out ambientPressure);

            float inspirationTime;
            serializer.Pop(out inspirationTime);

            float expirationTime;
            serializer.Pop(out expirationTime);

            float iToE;
            serializer.Pop(out iToE);

            float breathRate;
            serializer.Pop(out breathRate);

            float vti;
            serializer.Pop(out vti);

            float vte;
            serializer.Pop(out vte);

            float vi;
            serializer.Pop(out vi);

            float ve;
            serializer.Pop(out ve);

            float peakPressure;
            serializer.Pop(out peakPressure);

            float meanPressure;
            serializer.Pop(out meanPressure);

            float peepOverCpap;
            serializer.Pop(out peepOverCpap);

            float tiOverTcycle;
            serializer.Pop(out tiOverTcycle);

            float peakFlowInsp;
            serializer.Pop(out peakFlowInsp);

            float peakFlowExp;
            serializer.Pop(out peakFlowExp);

            float plateauPressure;
            serializer.Pop(out plateauPressure);

            float compliance;
            serializer.Pop(out compliance);

            float inspiratoryPositiveAirwayPressure;
            // From here on, a false Pop result stores NaN, so consumers can tell a value that was
            // not read from a real zero by checking for NaN.
            if (!serializer.Pop(out inspiratoryPositiveAirwayPressure))
            {
                inspiratoryPositiveAirwayPressure = float.NaN;
            }

            // Each gas value falls back to NaN on its own, and later Pops are still attempted
            // after one fails.
            float n2o;
            if (!serializer.Pop(out n2o))
            {
                n2o = float.NaN;
            }

            float co2;
            if (!serializer.Pop(out co2))
            {
                co2 = float.NaN;
            }

            float halothane;
            if (!serializer.Pop(out halothane))
            {
                halothane = float.NaN;
            }

            float enflurane;
            if (!serializer.Pop(out enflurane))
            {
                enflurane = float.NaN;
            }

            float isoflurane;
            if (!serializer.Pop(out isoflurane))
            {
                isoflurane = float.NaN;
            }

            float sevoflurane;
            if (!serializer.Pop(out sevoflurane))
            {
                sevoflurane = float.NaN;
            }

            float desflurane;
            if (!serializer.Pop(out desflurane))
            {
                desflurane = float.NaN;
            }

            // A new instance is built per message, so a subscriber may keep the reference without
            // later messages overwriting it.
            CitrexAllData allData = new CitrexAllData();
            allData.Flow = flow;
            allData.RawPressureDiffFlow = rawFlowPressureDelta;
            allData.PressureDiff = differentialPressure;
            allData.PressureChannel = pressureChannel;
            allData.PressureHigh = pressureHighFloat;
            allData.Volume = volume;
            allData.Oxygen = oxygen;
            allData.Humidity = humidity;
            allData.Temperature = temperature;
            allData.PressureAmbient = ambientPressure;
            allData.InspTime = inspirationTime;
            allData.ExpTime = expirationTime;
            allData.IToE = iToE;
            allData.BreathRate = breathRate;
            allData.Vti = vti;
            allData.Vte = vte;
            allData.Vi = vi;
            allData.Ve = ve;
            allData.PeakPressure = peakPressure;
            allData.MeanPressure = meanPressure;
            allData.PeepOverCpap = peepOverCpap;
            allData.TiOverTcycle = tiOverTcycle;
            allData.PeakFlowInsp = peakFlowInsp;
            allData.PeakFlowExp = peakFlowExp;
            allData.PlateauPressure = plateauPressure;
            allData.Compliance = compliance;
            allData.InspiratoryPositiveAirwayPressure = inspiratoryPositiveAirwayPressure;
            allData.IrmaN2O = n2o;
            allData.IrmaCO2 = co2;
            allData.IrmaHalothane = halothane;
            allData.IrmaEnflurane = enflurane;
            allData.IrmaIsoflurane = isoflurane;
            allData.IrmaSevoflurane = sevoflurane;
            allData.IrmaDesflurane = desflurane;

            // Invoked synchronously on the thread running Deserialize, after every field is set.
            if (AllDataHandler != null)
            {
                AllDataHandler(this, allData);
            }
        }

        #region Nested types
        /// <summary>
        /// Signature for AllDataHandler: sender is this remote object, and the second argument is
        /// the data set built from one message.
        /// </summary>
        public delegate void ValueAllDataHandler(object sender, CitrexAllData allData);
        #endregion
    }
}
