/*
 * Models one lighting device as a ControllerItem: it holds the device's address, group link, type
 * codes, run-time counters and state values, and writes them to and reads them back from XML
 * attributes. The Group setter keeps GroupIndex in step with the assigned Group and raises change
 * notifications for the group-derived properties. Type and ExtendedType pack several codes into
 * bit fields. The low nibble is compared with DeviceTypeEnum, and for color devices the high
 * nibble of ExtendedType holds ColorTypeFlags. ImageIndex, TypeString, ColorTypes and the XML
 * methods all decode these bits. InitWithXml reads the base attributes first and then the names
 * that ToXml writes.
 */
using System;
using System.Xml;
namespace BRATAZO.Dalie64PlugIn
{
   public class ECG : ControllerItem
   {
       /// <summary>
       /// Bit flags kept in the high nibble of ExtendedType, and several can be set at once: for
       /// example, 0xA0 decodes to RGBW | TC.
       /// </summary>
       [Flags]
       public enum ColorTypeFlags : int { XY = 16, TC = 32, PC = 64, RGBW = 0x0080 }

       private Group _group;
       /// <summary>
       /// Starts at Group.GROUP_UNASSIGNED, so a new device has no group until a Group or an index
       /// is set.
       /// </summary>
       private int _groupIndex = Group.GROUP_UNASSIGNED;
       private long _address;

       private int _minValue;
       private int _extendedType;
       private int _type;
       private int _converterType;
       private int _currentRunHour;
       private int _lampLifeTime;

       private int _modeState;
       private int _alarmState;

       private int _daliValue;
       private int _knxValue;  
        private int _maxBurnin;
       private int _centralBattery;
       private int _devGIndex;

       private int _minTColor;
       private int _maxTColor;

       private Bratazo.Diagnostics.Trace _trace;

       public ECG(int index) : base(index) 
       {
       }

       public virtual Group Group
       {
           get { return _group; } 
           // Setting a group copies its Index into GroupIndex. Setting null resets GroupIndex to
           // unassigned unless it already is, so an index loaded from XML is lost when null is
           // assigned. All three notifications are raised on every set, even when nothing changed.
           set 
           { 
               _group = value;
               if(_group != null) 
               {
                   GroupIndex = _group.Index;
               }
               else if(_groupIndex != Group.GROUP_UNASSIGNED)
               {
                   GroupIndex = Group.GROUP_UNASSIGNED;
               }
               OnNotifyPropertyChanged("Group");
               OnNotifyPropertyChanged("GroupName");
               OnNotifyPropertyChanged("GroupDescription");
           }
       }
       public string GroupName 
       {
           get { if (_group != null) { return _group.Name;  } return null; }
       }
       public string GroupDescription
       {
           get { if (_group != null) { return _group.Description;  } return null; }
           // Changes the Group object itself rather than this device. Without a group the new
           // value is dropped and no notification is raised.
           set 
           { 
               if (_group != null) 
               { 
                   _group.Description = value;  
                   OnNotifyPropertyChanged("GroupDescription");
               }
           }
       }

       /// <summary>
       /// One-based form of GroupIndex: for example, index 0 gives group number 1.
       /// </summary>
       public int GroupNumber
       {
           get { return GroupIndex + 1; }
       }

       public virtual int GroupIndex
       {
           get { return _groupIndex; }
           set { _groupIndex = value; }
       }

       /// <summary>
       /// True only for indexes from 0 to MAX_GROUPCOUNT - 1. Any index outside that range,
       /// including one read from XML, counts as no group.
       /// </summary>
       public bool HasGroup { get { return _groupIndex >= 0 && _groupIndex < Dalie64Controller.MAX_GROUPCOUNT; } }
       public long Address { get { return _address; } set { _address = value; } }

       public int AlarmState { get { return _alarmState; } set { _alarmState = value; } }

       public int CurrentRunHour { get { return _currentRunHour; } set { _currentRunHour = value; } }

       public int DalieValue { get { return _daliValue; } set { _daliValue = value; } }

       public bool IsEmergencyLamp 
       { 
           get { return Type == (int)DeviceTypeEnum.EmergencyLamp; }
           // Setting false clears Type to NoType only when the device is currently an emergency
           // lamp, so every other type is left as it is.
           set { if (value) Type = (int)DeviceTypeEnum.EmergencyLamp; else if (IsEmergencyLamp) Type = (int)DeviceTypeEnum.NoType; } 
       }
       public bool IsColorLed
       {
           // Tests the low nibble of ExtendedType, not of Type, so it follows the exttype
           // attribute whenever one was loaded.
           get { return (ExtendedType & 0x0f) == (int)DeviceTypeEnum.ColorLed;}
       }
       public ColorTypeFlags ColorTypes
       {
           get
           {
               if (IsColorLed)
               {
                   // Keeps only the high nibble. For example, ExtendedType 0xA0 plus the color-LED
                   // code in the low nibble yields RGBW | TC, and non-color devices report no
                   // flags.
                   return (ColorTypeFlags)(ExtendedType & 0xF0);
               }
               else
               {
                   return 0;
               }
           }
       }

       public int KNXValue { get { return _knxValue; } set { _knxValue = value; } }

       public int LampLifeTime { get { return _lampLifeTime; } set { _lampLifeTime = value; } }

       public int MinValue { get { return _minValue; } set { _minValue = value; } }

       public int ModeState { get { return _modeState; } set { _modeState = value; } }

       public virtual int Type { get { return _type; } set { _type = value;} }
       public int ExtendedType { get { return _extendedType; } set { _extendedType = value; } }
       public int MinColorT { get { return _minTColor; } set { _minTColor = value; } }
       public int MaxColorT { get { return _maxTColor; } set { _maxTColor = value; } }
       public virtual int ConverterType { get { return _converterType; } set { _converterType = value;} }

       public int ImageIndex
       {
           get
           { 
               // Starts at 1 and is refined in order, with NoType giving 6. The low nibble of Type
               // is then checked: an emergency lamp gives 4 with an LED converter and 5 otherwise,
               // a color LED gives 8, and any other type with CentralBattery 1 gives 7. These
               // checks run after the NoType test, so they can replace its 6.
               int index = 1;
               if(Type == (int)DeviceTypeEnum.NoType) index = 6;
               if ((Type & 0x0f) == (int)DeviceTypeEnum.EmergencyLamp)
               {
                   if (ConverterType == (int)ConverterTypeEnum.ConverterLed) index = 4; 
                   else index = 5;
               }
               else if ((Type & 0x0f) == (int)DeviceTypeEnum.ColorLed) index = 8;
               else if (CentralBattery == 1) index = 7;
               return index;
           }
       }

       public string TypeString
       {
           get 
           { 
               // Formats the low nibble of Type and the converter type as "type.converter": for
               // example, Type 0x13 with ConverterType 6 gives "3.6".
               int i = Type & 0x0f;
               return i.ToString() + "." + ConverterType.ToString(); 
           }
       }

       public int MaxBurnin { get { return _maxBurnin; } set { _maxBurnin = value; } }
       public virtual int CentralBattery { get { return _centralBattery; } set { _centralBattery = value; } }
       public int DevGIndex { get { return _devGIndex; } set { _devGIndex = value; } }

       public Bratazo.Diagnostics.Trace Trace
       {
           get
           {
               // The trace object is created on first access and then reused for the lifetime of
               // this device.
               if(_trace == null)
               {
                   _trace = new Bratazo.Diagnostics.Trace("DALI", GetType().Name, true);
               }
               return _trace;
           }
       }
       #region --- Xml (de-)serialisation ---
        public override XmlElement ToXml(XmlDocument doc)
        {
            // Adds this device's values as attributes to the element built by the base class, and
            // InitWithXml reads them back under the same names.
            XmlElement element = base.ToXml(doc);

            XmlAttribute attribute;

            attribute = doc.CreateAttribute("devgroupindex");
            attribute.Value = DevGIndex.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("groupindex");
            attribute.Value = GroupIndex.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("address");
            attribute.Value = Address.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("converterType");
            attribute.Value = ConverterType.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("currentRunHour");
            attribute.Value = CurrentRunHour.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("lampLifeTime");
            attribute.Value = LampLifeTime.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("maxBurnIn");
            attribute.Value = MaxBurnin.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("minValue");
            attribute.Value = MinValue.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("type");
            attribute.Value = Type.ToString();
            element.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("exttype");
            attribute.Value = ExtendedType.ToString();
            element.Attributes.Append(attribute);

            // Color temperature limits are written only when both bits 0x20 and 0x08 of
            // ExtendedType are set: for example, 0x28 or 0xA8 qualify but 0x20 does not.
            // InitWithXml applies the same test before reading them.
            if((ExtendedType & 0x28) == 0x28)
            {
                attribute = doc.CreateAttribute("minColorTemp");
                attribute.Value = MinColorT.ToString();
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("maxColorTemp");
                attribute.Value = MaxColorT.ToString();
                element.Attributes.Append(attribute);
            }
            return element;
        }
        public override void InitWithXml(XmlElement element)
        {
            // Base attributes are read first. Each attribute below is optional, and a missing or
            // empty one leaves the current value unchanged.
            base.InitWithXml(element);

            XmlAttribute attribute;

            attribute = element.Attributes["groupindex"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int i;
                // int.TryParse yields 0 when the text is not a number, so a malformed value still
                // overwrites the property with 0.
                int.TryParse(attribute.Value, out i);
                GroupIndex = i;
            }
            attribute = element.Attributes["devgroupindex"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int i;
                int.TryParse(attribute.Value, out i);
                DevGIndex = i;
            }
            attribute = element.Attributes["address"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                // Parsing straight into the field bypasses the property setter, and on a parse
                // failure the field becomes 0.
                long.TryParse(attribute.Value, out _address);
            }
            attribute = element.Attributes["converterType"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int i;
                int.TryParse(attribute.Value, out i);
                ConverterType = i;
            }
            attribute = element.Attributes["currentRunHour"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int.TryParse(attribute.Value, out _currentRunHour);
            }
            attribute = element.Attributes["lampLifeTime"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int.TryParse(attribute.Value, out _lampLifeTime);
            }
            attribute = element.Attributes["maxBurnIn"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int.TryParse(attribute.Value, out _maxBurnin);
            }
            attribute = element.Attributes["minValue"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int.TryParse(attribute.Value, out _minValue);
            }
            attribute = element.Attributes["type"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int i;
                int.TryParse(attribute.Value, out i);
                // The type attribute fills both values. Type keeps the low nibble and ExtendedType
                // keeps the whole number: for example, 35 (0x23) gives Type 3 and ExtendedType 35,
                // until an exttype attribute replaces ExtendedType.
                Type = i & 0x0F;
                ExtendedType = i;
            }
            attribute = element.Attributes["exttype"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int i;
                int.TryParse(attribute.Value, out i);
                ExtendedType = i;
            }
            // Checked after exttype is read, so the bits from whichever attribute came last decide
            // whether the color temperature limits are loaded.
            if ((ExtendedType & 0x28) == 0x28)
            {
                attribute = element.Attributes["minColorTemp"];
                if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                {
                    int.TryParse(attribute.Value, out _minTColor);
                }
                attribute = element.Attributes["maxColorTemp"];
                if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                {
                    int.TryParse(attribute.Value, out _maxTColor);
                }
            }
        }
       #endregion

        public override string ToString()
        {
            // For example, an instance with Index 3 and GroupIndex 0 gives its full type name
            // followed by " [3 / 0]".
            return GetType().ToString() + " [" + Index + " / " + GroupIndex + "]";
        }
   }
}
