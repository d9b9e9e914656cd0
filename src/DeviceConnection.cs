using System;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// A link to the gateway that reads and writes its properties. Every call opens the link
    /// when it is closed.
    /// </summary>
    public abstract class DeviceConnection : IDisposable
    {
        /// <summary>
        /// The gateway's properties; the value is the id sent on the link.
        /// </summary>
        public enum PropertyType : byte
        {
            PropertyTypeEVG_Sync = 1,
            PropertyTypeEVG_ETS,
            PropertyTypeEVG_Prop,
            PropertyTypeEVG_Name,
            PropertyTypeGRP_Name,
            PropertyTypeScene_Name,
            PropertyTypeScene_Assign,
            PropertyTypeScene_DimmTime,
            PropertyTypeScene_GroupValue,
            PropertyTypeScene_EVGValue,
            PropertyTypeEFX_Step,
            PropertyTypeEFX_Mode,
            PropertyTypeColourC_Event,
            PropertyTypeColourC_Assign,
            PropertyTypeTestResult,
            PropertyTypeCommand,
            PropertyTypeDeviceSwap,
            PropertyTypeExtCommand,
            PropertyTypeFirmware
        }

        /// <summary>
        /// Bytes of the whole property, as the controller's buffers lay it out.
        /// </summary>
        public static int ByteCount(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.PropertyTypeEVG_Sync: return Dalie64Controller.MAX_ECGCOUNT * 2;
                case PropertyType.PropertyTypeEVG_ETS: return Dalie64Controller.MAX_ECGCOUNT * 8;
                case PropertyType.PropertyTypeEVG_Prop: return Dalie64Controller.MAX_ECGCOUNT * 8;
                case PropertyType.PropertyTypeEVG_Name: return Dalie64Controller.MAX_ECGCOUNT * 10;
                case PropertyType.PropertyTypeGRP_Name: return Dalie64Controller.MAX_GROUPCOUNT * 10;
                case PropertyType.PropertyTypeScene_Name: return Dalie64Controller.MAX_SCENECOUNT * 10;
                case PropertyType.PropertyTypeScene_Assign: return Dalie64Controller.MAX_SCENECOUNT * 10;
                case PropertyType.PropertyTypeScene_DimmTime: return Dalie64Controller.MAX_SCENECOUNT;
                case PropertyType.PropertyTypeScene_GroupValue: return Dalie64Controller.MAX_SCENECOUNT * Dalie64Controller.MAX_GROUPCOUNT;
                case PropertyType.PropertyTypeScene_EVGValue: return Dalie64Controller.MAX_SCENECOUNT * Dalie64Controller.MAX_ECGCOUNT;
                case PropertyType.PropertyTypeEFX_Step: return Dalie64Controller.MAX_EFXSTEPCOUNT * 4;
                case PropertyType.PropertyTypeEFX_Mode: return Dalie64Controller.MAX_EFXCOUNT;
                // One spare record after the last command, as WriteTemplates sends it.
                case PropertyType.PropertyTypeColourC_Event: return (Dalie64Controller.MAX_TPLCOMMANDS + 1) * 10;
                case PropertyType.PropertyTypeColourC_Assign: return Dalie64Controller.MAX_TEMPLATES * 10;
                case PropertyType.PropertyTypeTestResult: return Dalie64Controller.MAX_ECGCOUNT * 10;
                case PropertyType.PropertyTypeCommand: return 3;
                case PropertyType.PropertyTypeDeviceSwap: return Dalie64Controller.MAX_ECGCOUNT * 2;
                case PropertyType.PropertyTypeExtCommand: return 8;
                case PropertyType.PropertyTypeFirmware: return 2;
                default: throw new ArgumentOutOfRangeException("type");
            }
        }

        public abstract void Connect();

        public abstract void Disconnect();

        /// <summary>
        /// Reads a property; count is the number of its elements the caller asks for.
        /// </summary>
        public byte[] ReadProperty(PropertyType type, ushort count)
        {
            return ReadProperty(type, count, false);
        }

        /// <summary>
        /// As ReadProperty, but with reconnect set the link is opened afresh first, for polls
        /// while the gateway is busy with a long command.
        /// </summary>
        public abstract byte[] ReadProperty(PropertyType type, ushort count, bool reconnect);

        public abstract void WriteProperty(PropertyType type, byte[] data, ushort count);

        public abstract byte[] ReadFirmwareProperty();

        public void Dispose()
        {
            Disconnect();
        }
    }
}
