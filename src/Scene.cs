using System.Collections.Generic;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// A DALI scene: the groups and ECGs it sets, with their levels, and its dimming time.
    /// </summary>
    public class Scene : ControllerItem
    {
        private readonly List<SceneItem> _items = new List<SceneItem>();

        public Scene(int index) : base(index)
        {
        }

        public List<SceneItem> Items { get { return _items; } }

        public TimeSpanEnum DimmTimeSpan { get; set; }

        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = base.ToXml(doc);
            element.SetAttribute("dimmtime", ((int)DimmTimeSpan).ToString());
            foreach (SceneItem item in _items)
            {
                element.AppendChild(item.ToXml(doc));
            }
            return element;
        }

        /// <summary>
        /// The saved items replace the current ones; their Item is resolved later by
        /// Dalie64Controller.Initialize.
        /// </summary>
        public override void InitWithXml(XmlElement element)
        {
            base.InitWithXml(element);
            int time;
            if (int.TryParse(element.GetAttribute("dimmtime"), out time)) DimmTimeSpan = (TimeSpanEnum)time;
            _items.Clear();
            foreach (XmlElement child in element.GetElementsByTagName(typeof(SceneItem).Name))
            {
                SceneItem item = new SceneItem();
                item.InitWithXml(child);
                _items.Add(item);
            }
        }
    }

    /// <summary>
    /// One group or ECG of a scene with its level (0..255).
    /// </summary>
    public class SceneItem : ControllerItemReference
    {
        public byte Value { get; set; }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(GetType().Name);
            ItemToXml(element);
            element.SetAttribute("value", Value.ToString());
            return element;
        }

        public void InitWithXml(XmlElement element)
        {
            ItemFromXml(element);
            byte value;
            byte.TryParse(element.GetAttribute("value"), out value);
            Value = value;
        }
    }
}
