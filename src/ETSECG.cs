using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// An ECG as the host project plans it, linked to the ECG found in the device (DeviceECG) and,
    /// while commissioning, to the device slot it is to be moved to (TargetDeviceECG).
    /// </summary>
    public class ETSECG : ECG
    {
        private ETSParameter _etsParameter;
        private DeviceECG _deviceECG;
        private int _deviceECGIndex = -1;
        private DeviceECG _targetDeviceECG;
        private int _ecgSelect;

        public ETSECG(int index) : base(index)
        {
        }

        /// <summary>
        /// The host parameter of this ECG; while it is bound, the ECG takes its name.
        /// </summary>
        public ETSParameter ETSParameter
        {
            get { return _etsParameter; }
            set { _etsParameter = value; OnNotifyPropertyChanged("Name"); }
        }

        public override string Name
        {
            get { return _etsParameter != null ? _etsParameter.Name : NameOr(Bratazo.LocalizedText.Get("ECG")); }
        }

        public DeviceECG DeviceECG
        {
            get { return _deviceECG; }
            set
            {
                _deviceECG = value;
                _deviceECGIndex = value != null ? value.Index : -1;
                OnNotifyPropertyChanged("DeviceECG");
            }
        }

        /// <summary>
        /// Slot of the linked device ECG, -1 without a link. It is saved, and Initialize links
        /// the device ECG of that slot again.
        /// </summary>
        public int DeviceECGIndex
        {
            get { return _deviceECGIndex; }
        }

        public DeviceECG TargetDeviceECG
        {
            get { return _targetDeviceECG; }
            set { _targetDeviceECG = value; OnNotifyPropertyChanged("TargetDeviceECG"); }
        }

        public int ECGSelect
        {
            get { return _ecgSelect; }
            set { _ecgSelect = value; }
        }

        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = base.ToXml(doc);
            element.SetAttribute("deviceecgindex", _deviceECGIndex.ToString());
            element.SetAttribute("ecgselect", _ecgSelect.ToString());
            return element;
        }

        public override void InitWithXml(XmlElement element)
        {
            // As in ECG, a missing attribute keeps the current value.
            base.InitWithXml(element);
            int i;
            if (int.TryParse(element.GetAttribute("deviceecgindex"), out i)) _deviceECGIndex = i;
            if (int.TryParse(element.GetAttribute("ecgselect"), out i)) _ecgSelect = i;
        }
    }
}
