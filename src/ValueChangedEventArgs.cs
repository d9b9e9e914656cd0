/*
 * Event data carrying the device parameter whose value changed, available through the read-only
 * DeviceParamter property and also through the public field.
 */
using System;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    public class ValueChangedEventArgs : EventArgs
    {
        public IDeviceParameter _deviceParamter;

        public ValueChangedEventArgs(IDeviceParameter deviceParamter)
        {
            _deviceParamter = deviceParamter;
        }

        public IDeviceParameter DeviceParamter
        {
            get { return _deviceParamter; }
        }
    }
}
