// Stand-in for the engineering host: plain in-memory classes behind the interop interfaces, and a
// device that loads its parameters from a device file (device.xml beside this file) and saves
// them back, as the host keeps them in its project.
using System.Collections.Generic;
using System.Xml;

namespace EIBA.Interop.EtecDOM
{
    public class DomCollection<T> : List<T>, IDomBaseCollection
    {
    }

    public class Parameter : IParameter
    {
        public bool IsPageParameter { get; set; }
        public int UniqueNumber { get; set; }
    }

    public class DeviceParameter : IDeviceParameter
    {
        public DeviceParameter(string name, int uniqueNumber, bool isPageParameter, object value)
        {
            Name = name;
            Value = value;
            Parameter = new Parameter { UniqueNumber = uniqueNumber, IsPageParameter = isPageParameter };
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public IParameter Parameter { get; private set; }
    }

    public class Associations : DomCollection<Association>, IAssociations
    {
    }

    public class Association : IAssociation
    {
        public Association(Associations parentCollection)
        {
            ParentCollection = parentCollection;
            parentCollection.Add(this);
        }

        public IDomBaseCollection ParentCollection { get; private set; }
    }

    public class DeviceCommunicationObject : IDeviceCommunicationObject
    {
        private readonly Associations _associations = new Associations();

        public IAssociations Associations { get { return _associations; } }
    }

    public class Device : IDevice
    {
        private readonly DomCollection<DeviceParameter> _parameters = new DomCollection<DeviceParameter>();
        private readonly DomCollection<DeviceCommunicationObject> _communicationObjects = new DomCollection<DeviceCommunicationObject>();

        public Device(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public IDomBaseCollection DeviceParameters { get { return _parameters; } }
        public IDomBaseCollection DeviceCommunicationObjects { get { return _communicationObjects; } }

        public void Add(DeviceParameter parameter)
        {
            _parameters.Add(parameter);
        }

        public void Add(DeviceCommunicationObject communicationObject)
        {
            _communicationObjects.Add(communicationObject);
        }

        /// <summary>
        /// Reads a device file: a Device element with one Parameter element per device parameter
        /// (Name, UniqueNumber, IsPageParameter, Value). Values are kept as text.
        /// </summary>
        public static Device Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            Device device = new Device(doc.DocumentElement.GetAttribute("Name"));
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Parameter"))
            {
                device.Add(new DeviceParameter(
                    element.GetAttribute("Name"),
                    int.Parse(element.GetAttribute("UniqueNumber")),
                    bool.Parse(element.GetAttribute("IsPageParameter")),
                    element.GetAttribute("Value")));
            }
            return device;
        }

        public void Save(string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Device");
            root.SetAttribute("Name", Name);
            doc.AppendChild(root);
            foreach (DeviceParameter parameter in _parameters)
            {
                XmlElement element = doc.CreateElement("Parameter");
                element.SetAttribute("Name", parameter.Name);
                element.SetAttribute("UniqueNumber", parameter.Parameter.UniqueNumber.ToString());
                element.SetAttribute("IsPageParameter", parameter.Parameter.IsPageParameter.ToString().ToLowerInvariant());
                element.SetAttribute("Value", System.Convert.ToString(parameter.Value, System.Globalization.CultureInfo.InvariantCulture));
                root.AppendChild(element);
            }
            doc.Save(path);
        }
    }
}
