using System;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// A reference to a group, ECG or delay, as scene items and effect steps hold it. Only type
    /// and index are saved; Dalie64Controller.Initialize resolves the item again.
    /// </summary>
    public abstract class ControllerItemReference
    {
        private ControllerItem _item;
        private Type _itemType;
        private int _itemIndex = -1;

        public ControllerItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        /// <summary>
        /// Taken from Item when it is set, otherwise the type that was loaded.
        /// </summary>
        public Type ItemType
        {
            get { return _item != null ? _item.GetType() : _itemType; }
        }

        public int ItemIndex
        {
            get { return _item != null ? _item.Index : _itemIndex; }
        }

        protected void ItemToXml(XmlElement element)
        {
            if (ItemType != null) element.SetAttribute("itemtype", ItemType.FullName);
            element.SetAttribute("itemindex", ItemIndex.ToString());
        }

        protected void ItemFromXml(XmlElement element)
        {
            _item = null;
            _itemType = typeof(ControllerItem).Assembly.GetType(element.GetAttribute("itemtype"));
            if (!int.TryParse(element.GetAttribute("itemindex"), out _itemIndex)) _itemIndex = -1;
        }
    }
}
