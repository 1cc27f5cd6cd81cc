/*
 * Decodes a message of seven gas values (id 10003 passed to the base class) into PF300ProIrmaData
 * and raises IrmaDataHandler; Serialize writes nothing and returns false.
 */
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using WelvirelUsbProtocol.PF300Pro;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    public class ValuesIrmaDataRemoteObject : RemoteObjectAbs
    {
        public delegate void ValueIrmaDataHandler(object sender, PF300ProIrmaData irmaData);

        public event ValueIrmaDataHandler IrmaDataHandler;

        public ValuesIrmaDataRemoteObject() : base(10003)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            return false;
        }

        protected override void Deserialize(Serializer serializer)
        {
            if (DebugOutput.LogDeviceConnection)
                DebugOutput.WriteDebugMessage("IrmaData received", DebugLevel.Standard);

            // Pop order matches the last seven pops of the all-values message; none of the results
            // are checked, so reordering lines here swaps gas values.
            serializer.Pop(out float rawIrmaN2O);
            serializer.Pop(out float rawIrmaCO2);
            serializer.Pop(out float rawIrmaHalothane);
            serializer.Pop(out float rawIrmaEnflurane);
            serializer.Pop(out float rawIrmaIsoflurane);
            serializer.Pop(out float rawIrmaSevoflurane);
            serializer.Pop(out float rawIrmaDesflurane);

            // Every value is multiplied by 100, so a raw 0.05 becomes 5.
            PF300ProIrmaData irmaData = new PF300ProIrmaData
            {
                IrmaN2O = rawIrmaN2O * 100f,
                IrmaCO2 = rawIrmaCO2 * 100f,
                IrmaHalothane = rawIrmaHalothane * 100f,
                IrmaEnflurane = rawIrmaEnflurane * 100f,
                IrmaIsoflurane = rawIrmaIsoflurane * 100f,
                IrmaSevoflurane = rawIrmaSevoflurane * 100f,
                IrmaDesflurane = rawIrmaDesflurane * 100f,
            };
            // Subscribers run synchronously inside Deserialize; with none attached the record is
            // dropped.
            IrmaDataHandler?.Invoke(this, irmaData);
        }
    }
}
