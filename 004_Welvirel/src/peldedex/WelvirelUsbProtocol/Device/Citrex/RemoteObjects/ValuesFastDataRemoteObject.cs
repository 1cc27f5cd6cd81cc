/*
 * Receives the short measurement message. Deserialize pops six floats in a fixed order, matching
 * the leading fields of the full message, scales the high pressure by 1/1000 and hands a new
 * CitrexFastData to FastDataHandler subscribers. Serialize writes nothing and returns false.
 */
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;
using WelvirelUsbProtocol.Citrex;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects
{
    public class ValuesFastDataRemoteObject : RemoteObjectAbs
    {
        public event ValueFastDataHandler FastDataHandler;

        public ValuesFastDataRemoteObject() : base((int)RemoteObjectIDs.RemoteObjectValuesFast)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            return false;
        }

        protected override void Deserialize(Serializer serializer)
        {
            if (DebugOutput.LogDeviceConnection)
            {
                DebugOutput.WriteDebugMessage("FastData received", DebugLevel.Standard);
            }


            //message
            float flow;
            // All six reads ignore the Pop result, and their order must match the message layout.
            serializer.Pop(out flow);

            float rawFlowPressureDelta;
            serializer.Pop(out rawFlowPressureDelta);

            float differentialPressure;
            serializer.Pop(out differentialPressure);

            float pressureChannel;
            serializer.Pop(out pressureChannel);

            float pressureHigh;
            serializer.Pop(out pressureHigh);
            // Uses the same scaling as the full message, so a raw 2500 gives 2.5.
            float pressureHighFloat = pressureHigh / 1000f;

            float volume;
            serializer.Pop(out volume);

            CitrexFastData dataSet = new CitrexFastData();
            dataSet.Flow = flow;
            dataSet.RawPressureDiffFlow = rawFlowPressureDelta;
            dataSet.PressureDiff = differentialPressure;
            dataSet.PressureChannel = pressureChannel;
            dataSet.PressureHigh = pressureHighFloat;
            dataSet.Volume = volume;

            // Each message yields its own instance, delivered synchronously; without a subscriber
            // the data is dropped.
            if (FastDataHandler != null)
            {
                FastDataHandler(this, dataSet);
            }
        }

        #region Nested types
        public delegate void ValueFastDataHandler(object sender, CitrexFastData dataSet);
        #endregion
    }
}
