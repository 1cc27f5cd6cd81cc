using peldedex.WelvirelUsbProtocol.EnumIdentifiers;

namespace peldedex.WelvirelUsbProtocol
{
    /// <summary>
    /// One trigger block: where the trigger comes from and when a breath starts and ends. Two
    /// configs are equal when all their values are equal.
    /// </summary>
    public record TriggerConfig
    {
        public TriggerSource Source { get; set; }
        public TriggerSignal StartSignal { get; set; }
        public TriggerEdge StartEdge { get; set; }
        public float StartLevel { get; set; }
        public ushort StartDelay { get; set; }
        public TriggerSignal EndSignal { get; set; }
        public TriggerEdge EndEdge { get; set; }
        public float EndLevel { get; set; }
        public ushort EndDelay { get; set; }

        public TriggerConfig()
        {
        }

        public TriggerConfig(TriggerSource source, TriggerSignal startSignal, TriggerEdge startEdge, float startLevel, ushort startDelay,
                             TriggerSignal endSignal, TriggerEdge endEdge, float endLevel, ushort endDelay)
        {
            Source = source;
            StartSignal = startSignal;
            StartEdge = startEdge;
            StartLevel = startLevel;
            StartDelay = startDelay;
            EndSignal = endSignal;
            EndEdge = endEdge;
            EndLevel = endLevel;
            EndDelay = endDelay;
        }
    }
}
