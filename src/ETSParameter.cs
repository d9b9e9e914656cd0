using System;
using System.Collections.Generic;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// A tree over the host's device parameters: the root stands for the device, each child for
    /// one of its parameters.
    /// </summary>
    public class ETSParameter
    {
        public const string ETS_CURRENTIP_KEY = "CurrentIP";
        public const string ETS_CURRENTPORT_KEY = "CurrentPort";
        public const string ETS_ECG_PREFIX = "ECG_";
        public const string ETS_GROUP_PREFIX = "Group_";
        public const string ETS_SETTINGS_NAME = "Settings";
        /// <summary>
        /// The parameter that keeps the plug-in's saved data.
        /// </summary>
        public const string ETS_DATA_KEY = "PlugInData";

        private readonly string _deviceName;
        private readonly IDeviceParameter _deviceParameter;
        private readonly List<ETSParameter> _children = new List<ETSParameter>();

        public ETSParameter(IDevice device)
        {
            _deviceName = device.Name;
            foreach (IDeviceParameter parameter in device.DeviceParameters)
            {
                _children.Add(new ETSParameter(parameter));
            }
        }

        private ETSParameter(IDeviceParameter deviceParameter)
        {
            _deviceParameter = deviceParameter;
        }

        public List<ETSParameter> Children { get { return _children; } }

        /// <summary>
        /// Null for the root.
        /// </summary>
        public IDeviceParameter DeviceParameter { get { return _deviceParameter; } }

        /// <summary>
        /// The device name for the root. For a parameter, its text value, such as the name the
        /// user gave an ECG in the host, or the parameter's own name while that value is empty.
        /// </summary>
        public string Name
        {
            get
            {
                if (_deviceParameter == null) return _deviceName;
                string value = Convert.ToString(_deviceParameter.Value);
                return string.IsNullOrEmpty(value) ? _deviceParameter.Name : value;
            }
        }

        /// <summary>
        /// The child whose host parameter has this name, or null.
        /// </summary>
        public ETSParameter GetWithID(string id)
        {
            foreach (ETSParameter child in _children)
            {
                if (child.DeviceParameter.Name == id) return child;
            }
            return null;
        }

        /// <summary>
        /// The plug-in's saved data, kept Base64-encoded in the parameter meant for it; null
        /// while nothing is saved.
        /// </summary>
        public byte[] Data
        {
            get
            {
                ETSParameter p = GetWithID(ETS_DATA_KEY);
                string value = p != null ? Convert.ToString(p.DeviceParameter.Value) : null;
                return string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);
            }
            set
            {
                GetWithID(ETS_DATA_KEY).DeviceParameter.Value = value != null ? Convert.ToBase64String(value) : "";
            }
        }
    }
}
