/*
 * Defines the identifiers the PF300Pro and Citrex protocols exchange. Enums without explicit
 * numbers count from 0 in declaration order, so inserting or reordering a member changes the value
 * sent and read on the wire.
 */
namespace peldedex.WelvirelUsbProtocol.EnumIdentifiers
{
    // Every value travels as one byte on the wire (AnalogOutValueModelId as uint), and the
    // application lists the member names in its combo boxes.

    public enum DeviceType : byte
    {
        // PF300Pro family
        Ambient = 1,
        /// <summary>
        /// The explicit numbers leave a gap between 4 and 10 that separates the PF300Pro family
        /// from the Citrex family.
        /// </summary>
        PF3A = 2,
        GasFlow = 3,
        Energy = 4,
        // Citrex family
        Cxp = 10,
        Cxc = 11,
        Npm = 12
    }

    /// <summary>
    /// Citrex remote object ids; 4 and 5 are the trigger and device configs.
    /// </summary>
    public enum RemoteObjectIDs
    {
        RemoteObjectFlowDetection = 1,
        RemoteObjectValuesFast = 2,
        RemoteObjectValues = 3
    }

    /// <summary>
    /// IdRequest and Identities hold only the value 0, which is also what an unset field of either
    /// type contains.
    /// </summary>
    public enum IdRequest : byte
    {
        FlowId = 0
    }

    public enum Identities : byte
    {
        IdDevDetectObj = 0
    }

    public enum RequestType : byte
    {
        MeasurementSettings,
        DeviceSettings,
        TriggerSettings
    }

    /// <summary>
    /// ADULT, PEDIATRIC and HIGH_FREQUENCY are also the trigger block identifiers on the wire.
    /// </summary>
    public enum TriggerMode : byte
    {
        ADULT = 0,
        PEDIATRIC = 1,
        HIGH_FREQUENCY = 2,
        /// <summary>
        /// NO_TRIGGER and AutoTrigger continue the numbering at 3 and 4 after the three block
        /// identifiers.
        /// </summary>
        NO_TRIGGER = 3,
        AutoTrigger = 4
    }

    public enum TriggerSource : byte
    {
        /// <summary>
        /// INTERNAL is 0, EXTERNAL 1 and FLAG 2, by declaration order.
        /// </summary>
        INTERNAL,
        EXTERNAL,
        FLAG
    }

    public enum TriggerSignal : byte
    {
        AIRWAY_FLOW,
        AIRWAY_PRESSURE,
        CHANNEL_PRESSURE
    }

    public enum TriggerEdge : byte
    {
        Rising,
        Falling
    }

    public enum AnalogOutValueModelId : uint
    {
        /// <summary>
        /// Off is 0, so the default value of this type is Off; the other models follow as 1 to 4.
        /// </summary>
        Off,
        Flow,
        Volume,
        AirwayPressure,
        Oxygen
    }

    public enum EthernetIpMode : byte
    {
        Dhcp,
        Static
    }

    public enum XAxisScale : byte
    {
        Auto,
        Fixed
    }

    public enum SensorPressureCompensationType : byte
    {
        Off,
        Static,
        Dynamic
    }

    public enum FilterType : byte
    {
        Off,
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Same members in the same order as Pf300ProGasType, so equal names have equal numbers, though
    /// moving a value between the two types still needs a cast.
    /// </summary>
    public enum CitrexGasType : byte
    {
        Air,
        AirO2Man,
        AirO2Auto,
        N2OO2,
        HeliumO2,
        CO2,
        N2
    }

    public enum VolumeStandard : byte
    {
        ATP,
        STP,
        BTPS,
        BTPD,
        ATPD,
        ATPS
    }

    public enum CitrexRS232Protocol : byte
    {
        Off,
        Standard,
        Tsi4000
    }

    public enum CitrexVentilationParameterPressureSource : byte
    {
        AirwayPressure,
        ChannelPressure
    }

    public enum Pf300ProGasType : byte
    {
        Air,
        AirO2Man,
        AirO2Auto,
        N2OO2,
        HeliumO2,
        CO2,
        N2
    }

    public enum UlfGasType : byte
    {
        Air,
        O2,
        N2O,
        CO2
    }

    public enum UlfVolumeStandard : byte
    {
        /// <summary>
        /// Three members where VolumeStandard has six; NTP, at 2, appears only here.
        /// </summary>
        ATP,
        STP,
        NTP
    }

    public enum BaseFlowMode : byte
    {
        Off,
        On
    }

    public enum Pf300ProVentilationParameterPressureSource : byte
    {
        AirwayPressure,
        ChannelPressure
    }

    public enum Pf300ProRS232Protocol : byte
    {
        Off,
        Standard,
        Tsi4000
    }
}
