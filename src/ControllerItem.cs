using System.ComponentModel;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Base of every numbered element of the controller (ECGs, groups, scenes, effects). It is
    /// saved as an XML element named after its type, with the slot index as attribute.
    /// </summary>
    public abstract class ControllerItem : INotifyPropertyChanged
    {
        public const string XML_ATT_INDEX = "index";

        private readonly int _index;
        private string _name;
        private string _description;
        private string _devDescription;

        protected ControllerItem(int index)
        {
            _index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get { return _index; } }

        /// <summary>
        /// One-based number shown to the user.
        /// </summary>
        public int Number { get { return _index + 1; } }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; OnNotifyPropertyChanged("Name"); }
        }

        /// <summary>
        /// Description kept in the plug-in.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; OnNotifyPropertyChanged("Description"); }
        }

        /// <summary>
        /// Description as read from or written to the device.
        /// </summary>
        public string DevDescription
        {
            get { return _devDescription; }
            set { _devDescription = value; OnNotifyPropertyChanged("DevDescription"); }
        }

        /// <summary>
        /// The name, or the label and the number while there is none, such as "Group 3".
        /// </summary>
        protected string NameOr(string label)
        {
            return string.IsNullOrEmpty(_name) ? string.Format("{0} {1}", label, Number) : _name;
        }

        protected void OnNotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public virtual XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(GetType().Name);
            element.SetAttribute(XML_ATT_INDEX, _index.ToString());
            if (_name != null) element.SetAttribute("name", _name);
            if (_description != null) element.SetAttribute("description", _description);
            if (_devDescription != null) element.SetAttribute("devdescription", _devDescription);
            return element;
        }

        /// <summary>
        /// Attributes that are missing keep the current value. The index is not read: the caller
        /// picks the slot by it.
        /// </summary>
        public virtual void InitWithXml(XmlElement element)
        {
            XmlAttribute attribute = element.Attributes["name"];
            if (attribute != null) Name = attribute.Value;
            attribute = element.Attributes["description"];
            if (attribute != null) Description = attribute.Value;
            attribute = element.Attributes["devdescription"];
            if (attribute != null) DevDescription = attribute.Value;
        }
    }
}
