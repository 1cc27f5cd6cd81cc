/*
 * Decodes a fast-data message (id 10001 passed to the base class) into PF300ProFastData and raises
 * FastDataHandler; Serialize writes nothing and returns false.
 */
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using WelvirelUsbProtocol.PF300Pro;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    public class ValuesFastDataRemoteObject : RemoteObjectAbs
    {
        public delegate void ValueFastDataHandler(object sender, PF300ProFastData fastData);

        public event ValueFastDataHandler FastDataHandler;

        public ValuesFastDataRemoteObject() : base(10001)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            return false;
        }

        protected override void Deserialize(Serializer serializer)
        {
            if (DebugOutput.LogDeviceConnection)
                DebugOutput.WriteDebugMessage("FastData received", DebugLevel.Standard);

            // Seven floats are popped in the same order as the first seven of the all-values
            // message, and none of the Pop results are checked.
            serializer.Pop(out float rawFlow);
            serializer.Pop(out float rawPressureDiffLow);
            serializer.Pop(out float rawPressureDiffHigh);
            serializer.Pop(out float rawPressureChannel);
            serializer.Pop(out float rawPressureHigh);
            serializer.Pop(out float rawVolume);
            serializer.Pop(out float rawUltraLowFlow);

            // Scaling matches the all-values record: 0.0005 flow gives 30, 250 pressure gives 2.5,
            // 200000 PressureHigh gives 2, and 0.0005 volume gives 500.
            PF300ProFastData fastData = new PF300ProFastData
            {
                Flow = rawFlow * 60000f,
                UltraLowFlow = rawUltraLowFlow * 60000f,
                PressureDiffLow = rawPressureDiffLow * 0.01f,
                PressureDiffHigh = rawPressureDiffHigh * 0.01f,
                PressureChannel = rawPressureChannel * 0.01f,
                PressureHigh = rawPressureHigh * 1e-05f,
                Volume = rawVolume * 1e+06f,
            };
            
            // With no subscriber the record is dropped.
            FastDataHandler?.Invoke(this, fastData);
        }
    }
}
