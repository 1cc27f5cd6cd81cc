/*
 * Handles the device detection exchange. Serialize stamps the send time and writes one request
 * byte, and Deserialize reads the reply in a fixed order, logs slow replies against that stamp,
 * and fills the read-only device properties. A reply whose license flag is false raises
 * FlowLabLicenseNotActive after all properties are updated.
 */
using Welvirel.Base.Remoting.Interfaces;
using System;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using peldedex.WelvirelUsbProtocol.Debug;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects
{
    public class DeviceDetectionRemoteObject : RemoteObjectAbs
    {
        public event EventHandler FlowLabLicenseNotActive;

        #region Constructor
        public DeviceDetectionRemoteObject() : base((int)RemoteObjectIDs.RemoteObjectFlowDetection)
        {
            // These give defined values before any reply arrives; MinValue in a date means it is
            // not yet known.
            this.LastResponseReceived = DateTime.MinValue;
            this.FirmwareVersion = "";
            this.SerialNumber = "";
            this.LastCalibrationDate = DateTime.MinValue;
        }

        #region public members
        #region Properties

        public DateTime LastResponseReceived
        {
            get;
            private set;
        }

        public string FirmwareVersion 
        { 
            get;
            private set;
        }
        public string SerialNumber 
        { 
            get; 
            private set;
        }

        public DateTime LastCalibrationDate
        {
            get;
            private set;
        }

        public DeviceType DeviceType
        {
            get;
            private set;
        }
        #endregion
        #endregion
        #endregion

        #region private members

        /// <summary>
        /// Written by Serialize and read by Deserialize. Without a prior Serialize it holds
        /// default(DateTime), so the computed delay is huge and always logged.
        /// </summary>
        private DateTime m_timeStampSend;

        protected override bool Serialize(Serializer serializer)
        {
            m_timeStampSend = DateTime.UtcNow;
            try
            {
                // A push failure is logged and reported as false instead of propagating.
                serializer.Push((byte)IdRequest.FlowId);
                return true;
            }
            catch (Exception exc)
            {
                DebugOutput.WriteDebugException(exc, DebugLevel.Standard);
                return false;
            }
        }

        protected override void Deserialize(Serializer serializer)
        {
            // log too slow response
            TimeSpan timeDiff = DateTime.UtcNow - m_timeStampSend;
            // Replies slower than 200 ms are logged at Detail level but are still processed.
            if (timeDiff.TotalMilliseconds > 200.0)
            {
                DebugOutput.WriteDebugMessage(string.Format("Delayed response time = {0}ms", timeDiff.TotalMilliseconds), DebugLevel.Detail);
            }

            this.LastResponseReceived = DateTime.UtcNow;

            //message
            byte messageAscii;
            // Reads follow the reply layout in order and width; changing one read shifts every
            // field after it.
            serializer.Pop(out messageAscii);

            bool flowLabLicenseActive;
            serializer.Pop(out flowLabLicenseActive);

            byte deviceType;
            serializer.Pop(out deviceType);
            // The byte is cast without a range check, so an unknown code stays as an unnamed
            // DeviceType value.
            DeviceType = (DeviceType)deviceType;

            uint serialNumber;
            serializer.Pop(out serialNumber);			
			this.SerialNumber = GetSerialNumberString(deviceType, serialNumber);

            byte versionNo;
            serializer.Pop(out versionNo);

            uint firmwareVersionMajor;
            serializer.Pop(out firmwareVersionMajor);

            uint firmwareVersionMinor;
            serializer.Pop(out firmwareVersionMinor);

            uint firmwareVersionBuild;
            serializer.Pop(out firmwareVersionBuild);
            this.FirmwareVersion = GetFirmwareVersionString(firmwareVersionMajor, firmwareVersionMinor, firmwareVersionBuild);

            uint calibrationDate;
            serializer.Pop(out calibrationDate);
            // The year sits in the low 16 bits, the month in bits 16 to 23 and the day in bits 24
            // to 31. A year of zero keeps the previous date, and an impossible month or day makes
            // the DateTime constructor throw.
            uint calibrationDateYear = calibrationDate & 0x0000FFFF;
            uint calibrationDateMonth = (calibrationDate & 0x00FF0000) >> 16;
            uint calibrationDateDay = (calibrationDate & 0xFF000000) >> 24;
            if (calibrationDateYear > 0)
            {
                this.LastCalibrationDate = new DateTime((int)calibrationDateYear, (int)calibrationDateMonth, (int)calibrationDateDay);
            }

            if (!flowLabLicenseActive)
            {
                // The local copy keeps a handler that is removed between the null check and the
                // call from causing a null invocation.
                EventHandler eventHandler = FlowLabLicenseNotActive;
                if (eventHandler != null)
                {
                    eventHandler(this, System.EventArgs.Empty);
                }
            }
        }

        #region Helper
        /// <summary>
        /// Cxp and Cxc get BB, Npm gets BF, and other types get no prefix. Digits are padded to at
        /// least six, so Cxp with 4321 gives BB004321.
        /// </summary>
        private string GetSerialNumberString(byte deviceType, uint serialNumber)
        {
            string deviceTypeString = "";
            if ((deviceType == (byte)EnumIdentifiers.DeviceType.Cxp)||
                (deviceType == (byte)EnumIdentifiers.DeviceType.Cxc))
            {
                deviceTypeString = "BB";
            }
            else if (deviceType == (byte)EnumIdentifiers.DeviceType.Npm)
            {
                deviceTypeString = "BF";
            }

            return deviceTypeString + String.Format("{0:000000}", serialNumber);
        }

        /// <summary>
        /// Only the build part is padded, so 2, 10, 5 gives 2.10.005.
        /// </summary>
        private string GetFirmwareVersionString(uint major, uint minor, uint build)
        {
            return String.Format("{0}.{1}.{2:000}", major, minor, build);
        }

        #endregion
        #endregion
    }
}
