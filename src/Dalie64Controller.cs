/*
 * Holds the plug-in's model of one Dalie64 gateway as a lazily created singleton. The model has
 * fixed-size lists of ETS-side ECGs, device-side ECGs, groups, scenes, effects and templates, plus
 * the current IP address, port and cached firmware. It is filled from the ETS parameter tree by
 * Initialize(ETSParameter), restored from and saved to XML by Initialize(XmlNode) and Serialize,
 * and exchanged with the device over a DeviceConnection by packing and unpacking fixed-width byte
 * properties. ReadAll first calls ClearForReload to rebind the ETS parameters, then reads the
 * device properties, disconnects and decodes them into the lists; Write packs the lists, writes
 * them and delegates to WriteScenes, WriteEffects and, when the firmware reports templates,
 * WriteTemplates. Synchronize records TargetDeviceECG copies where device and ETS disagree, and
 * Commissioning sends those as a swap property and clears them once the device reports success.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Kapselt die Geräte und Struktur des Dalie64 in einer einzigen Klasse. INotifyPropertyChanged ist für DataBindings.
    /// </summary>
    public class Dalie64Controller : INotifyPropertyChanged
    {
        //variables
        private static Dalie64Controller instance = null;
        /// <summary>
        /// Backing lists for the model. Each stays null until its array property first builds it
        /// with the count from the matching MAX_ constant. Clear and ClearForReload set them back
        /// to null, so the next access creates fresh default objects.
        /// </summary>
        private List<ETSECG> _ecgs = null;
        private List<DeviceECG> _deviceECGs = null;
        private List<Group> _groups = null;
        private List<Scene> _scenes = null;
        private List<Effect> _efx = null;
        private List<Templates.Tpl> _tplList = null;
        /// <summary>
        /// Created on first use by the Trace property; Clear drops it so that a new tracer is built
        /// afterwards.
        /// </summary>
        private Bratazo.Diagnostics.Trace _trace = null;
        /// <summary>
        /// Root of the ETS parameter tree, set only by Initialize(ETSParameter). IP and Port read
        /// and write their values through it, and Serialize stores its XML in its Data. The
        /// settings parameter below is the child whose device name equals ETS_SETTINGS_NAME.
        /// </summary>
        private ETSParameter _etsParameter = null;
        private ETSParameter _etsSettingsParameter = null;

        //consts
        public static ushort MAX_GROUPCOUNT = 16;
        /// <summary>
        /// These counts size both the model lists and the device byte buffers, for example 64 ECGs
        /// times 2 bytes for the sync property and times 10 bytes for names. Changing one therefore
        /// changes the byte layout that ReadAll and Write use.
        /// </summary>
        public static ushort MAX_ECGCOUNT = 64;
        public static ushort MAX_SCENECOUNT = 16;
        public static ushort MAX_EFXCOUNT = 16;
        public static ushort MAX_EFXSTEPCOUNT = 500;
        public static ushort MAX_TEMPLATES = 16;
        public static ushort MAX_TPLCOMMANDS = 300;

        // Konstanten für Serialisierung
        private static string XML_ROOTNAME = "Dalie64Controller";
        /// <summary>
        /// Child element names under the root. Serialize writes the sections and
        /// Initialize(XmlNode) finds them again by these names, so renaming one makes XML written
        /// with the old name load without that section.
        /// </summary>
        private static string XML_NODE_ETSECGS = "ETSECGs";
        private static string XML_NODE_DEVICEECGS = "DeviceECGs";
        private static string XML_NODE_GROUPS = "Groups";
        private static string XML_NODE_EFFECTS = "Effects";
        private static string XML_NODE_SCENES = "Scenes";
        public static string XML_NODE_TEMPLATES = "Templates";

        // ip && port management
        private System.Net.IPAddress _ip = null;
        /// <summary>
        /// A port of 0 marks the value as not yet loaded, and the Port getter then tries the ETS
        /// parameter again on every read; _ip works the same way with null.
        /// </summary>
        private ushort _port = 0;
        private bool _ipEnabled = false;

        // firmware
        private Firmware _firmware;

        //construct
        /// <summary>
        /// privater Konstrukor für Singleton
        /// </summary>
        private Dalie64Controller()
        {
        }


        //instance properties
        /// <summary>
        /// Liefert das Singleton Dalie64Controller
        /// </summary>
        public static Dalie64Controller Instance
        {
            get
            {
                // The instance is created on first access and kept for the rest of the process;
                // Clear empties its data but keeps the object.
                if (instance == null) instance = new Dalie64Controller();
                return instance;
            }
        }

        //events
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        //methods
        /// <summary>
        /// Gibt den Parameter zurück, der für DALIgatewayIP verwendet wird
        /// Vorgesehen für Aufruf von WaitForParameterCommisioning, wird im Dalie64Controller gespeichert und kann damit
        /// im Plug-In weiterverwendet werden
        /// </summary>
        public ETSParameter ETSParameter
        {
            // Null until Initialize(ETSParameter) has run with a non-null argument; Clear sets it
            // back to null.
            get { return _etsParameter; }
        }

        /// <summary>
        /// Gibt den Settingsparameter zurück, der für DALIgatewayIP verwendet wird
        /// </summary>
        public ETSParameter ETSSettingsParameter
        {
            get { return _etsSettingsParameter; }
        }

        /// <summary>
        /// Liefert eine Liste der ETSECGs. Referenziert die ECG-Namen aus ETSParameter
        /// </summary>
        public ETSECG[] ECGs
        {
            get
            {
                // On first access, 64 ETSECG objects are created with constructor indices 0 to 63,
                // so an ECG's position in the array matches the index it was built with.
                if (_ecgs == null)
                {
                    _ecgs = new List<ETSECG>();
                    for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
                        _ecgs.Add(new ETSECG(i));
                }
                // List.ToArray returns a new array on every call that holds the same object
                // references. Callers can therefore change the elements, but replacing an entry in
                // the returned array does not change the model, and each indexed access such as
                // ECGs[i] copies the list again.
                return _ecgs.ToArray();
            }
        }

        /// <summary>
        /// Liefert eine Array der Dalie64-ECGs. 
        /// </summary>
        public DeviceECG[] DeviceECGs
        {
            get
            {
                // Built the same way as ECGs, with one DeviceECG per device slot; Synchronize and
                // ReadAll address these by slot while walking the two-byte sync records.
                if (_deviceECGs == null)
                {
                    _deviceECGs = new List<DeviceECG>();
                    for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
                        _deviceECGs.Add(new DeviceECG(i));
                }
                return _deviceECGs.ToArray();
            }
        }

        /// <summary>
        /// Liefert eine Arry der Gruppen
        /// </summary>
        public Group[] Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new List<Group>();
                    for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
                        _groups.Add(new Group(i));
                }
                return _groups.ToArray();
            }
        }

        /// <summary>
        /// Liefert eine Array der Szenen
        /// </summary>
        public Scene[] Scenes
        {
            get
            {
                if (_scenes == null)
                {
                    _scenes = new List<Scene>();
                    for (int i = 0; i < Dalie64Controller.MAX_SCENECOUNT; i++)
                        _scenes.Add(new Scene(i));
                }
                return _scenes.ToArray();
            }
        }

        /// <summary>
        /// Liefert eine Array der Effekte
        /// </summary>
        public Effect[] Efx
        {
            get
            {
                if (_efx == null)
                {
                    _efx = new List<Effect>();
                    for (int i = 0; i < Dalie64Controller.MAX_EFXCOUNT; i++)
                        _efx.Add(new Effect(i));
                }
                return _efx.ToArray();
            }
        }

        /// <summary>
        /// Liefert eine Array der Templates
        /// </summary>
        public Templates.Tpl[] Tpls
        {
            get
            {
                // The template list is created here when it is absent. ReadAll replaces it with a
                // fresh list, and WriteTemplates reads _tplList directly after calling this
                // getter.
                if (_tplList == null)
                {
                    _tplList = new List<Templates.Tpl>();
                    for (int i = 0; i < Dalie64Controller.MAX_TEMPLATES; i++)
                        _tplList.Add(new Templates.Tpl(i));
                }
                return _tplList.ToArray();
            }
        }

        /// <summary>
        /// Gibt die verwendete TplCmd-Anzahl zurück
        /// </summary>
        public int TplCmdCount
        {
            get {
                // Sums the command counts over all templates without creating the list, so it
                // returns 0 when the templates were never built, for example right after Clear.
                int count = 0;
                if (_tplList != null)
                {
                    foreach (Templates.Tpl tpl in _tplList)
                    {
                        count += tpl.Commands.Count;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// IP-Adresse des verwendeten Gerätes
        /// </summary>
        public IPAddress IP
        {
            get
            {
                // The current IP is read lazily from the ETS child with ETS_CURRENTIP_KEY, and
                // only while no address is cached and the root parameter is set. Only a non-empty
                // string value is considered.
                if (_ip == null && this.ETSParameter != null)
                {
                    ETSParameter p = this.ETSParameter.GetWithID(Dalie64PlugIn.ETSParameter.ETS_CURRENTIP_KEY);
                    if (p != null && p.DeviceParameter.Value != null && p.DeviceParameter.Value is string && (string)p.DeviceParameter.Value != "")
                    {
                        String s = Convert.ToString(p.DeviceParameter.Value);
                        if (!string.IsNullOrEmpty(s))
                        {
                            IPAddress ip;
                            // When parsing fails, TryParse leaves ip null, so _ip stays null and
                            // the next read tries the parameter again instead of caching the
                            // failure.
                            System.Net.IPAddress.TryParse(s, out ip);
                            _ip = ip;
                        }
                    }
                }
                return _ip;
            }
            set
            {
                // Setting the address also writes its text form back to the ETS parameter, with an
                // empty string for null, and then notifies bindings. The setter reads ETSParameter
                // without a null check, so Initialize(ETSParameter) has to have run first.
                _ip = value;
                //save ip back to parameter
                ETSParameter p = this.ETSParameter.GetWithID(Dalie64PlugIn.ETSParameter.ETS_CURRENTIP_KEY);
                if (p != null && p.DeviceParameter != null)
                {
                    string s = value != null ? value.ToString() : "";
                    p.DeviceParameter.Value = s;
                }
                OnNotifyPropertyChanged("IP"); // for DataBindings
            }
        }

        /// <summary>
        /// Port des verwendeten Gerätes
        /// </summary>
        public ushort Port
        {
            get
            {
                // Same lazy pattern as IP: while the cached port is 0, it is re-read from the
                // ETS_CURRENTPORT_KEY child. Convert.ToUInt16 accepts either a stored number or
                // numeric text, so a stored "1000" or 1000 both give 1000.
                if (_port == 0 && this.ETSParameter != null)
                {
                    ETSParameter p = this.ETSParameter.GetWithID(Dalie64PlugIn.ETSParameter.ETS_CURRENTPORT_KEY);
                    if (p != null && p.DeviceParameter.Value != null && p.DeviceParameter.Value.ToString() != "")
                    {
                        _port = Convert.ToUInt16(p.DeviceParameter.Value);
                    }
                }
                return _port;
            }
            set
            {
                // Unlike the IP setter, this stores the number itself rather than a string in the
                // device parameter, and then raises PropertyChanged for bindings.
                _port = value;
                //save port back to parameter
                ETSParameter p = this.ETSParameter.GetWithID(Dalie64PlugIn.ETSParameter.ETS_CURRENTPORT_KEY);
                if (p != null && p.DeviceParameter != null)
                {
                    p.DeviceParameter.Value = value;
                }
                OnNotifyPropertyChanged("Port"); // for DataBindings
            }
        }

        /// <summary>
        /// Gibt an, ob mit der IP Adresse und Port verbunden werden kann
        /// </summary>
        public bool IPEnabled
        {
            get { return _ipEnabled; }
            set { _ipEnabled = value; OnNotifyPropertyChanged("IPEnabled"); }
        }

        private Bratazo.Diagnostics.Trace Trace
        {
            get 
            {
                // Created on first access, so tracing works again after Clear has dropped the
                // previous instance.
                if (_trace == null)
                    _trace = new Bratazo.Diagnostics.Trace("DALI","Dalie64Controller",true);
                return _trace;
            }
        }

        /// <summary>
        /// Eine Methode, die das Firmware-Objekt nach Verbindung zurückgibt
        /// </summary>
        /// <param name="TheConnection"></param>
        /// <returns></returns>
        public Firmware GetFirmware(DeviceConnection TheConnection)
        {
            // Firmware data is read from the connection only while the cached object reports it is
            // not valid. After that, every call returns the cached data until Clear or
            // ClearForReload resets it. ReadAll and Write call this to decide whether template
            // properties are exchanged.
            if (!this._firmware.IsValid)
            {
                this._firmware.buildFromArray(TheConnection.ReadFirmwareProperty());
            }
            return this._firmware;
        }
        /// <summary>
        /// Eine Methode, die anzeigt, dass das Firmware-Objekt noch nicht erstellt wurde oder
        /// keine Templates unterstützt
        /// </summary>
        /// <returns></returns>
        public bool HasNoTemplates()
        {
            // True only when firmware has been read and lacks template support. Before any
            // GetFirmware call it returns false, so it does not tell an unread firmware apart from
            // one that supports templates.
            return this._firmware.IsValid && !this._firmware.HasTemplates;
        }


        protected void OnNotifyPropertyChanged(string name)
        {
            // Raises PropertyChanged with the given name when a handler is attached; IP, Port and
            // IPEnabled call it so that data bindings refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Löscht alle geladenen Daten.
        /// </summary>
        public void Clear()
        {
            // Resets everything, including the ETS parameter references and the connection
            // settings; ClearForReload, by contrast, keeps those and rebinds. Afterwards the list
            // properties rebuild default objects on their next access.
            _etsParameter = null;
            _etsSettingsParameter = null;
            _ecgs = null;
            _deviceECGs = null;
            _groups = null;
            _scenes = null;
            _efx = null;
            _trace = null;
            _ip = null;
            _port = 0;
            _ipEnabled = false;
            this._firmware.Reset();
            _tplList = null;
        }

        /// <summary>
        /// Initialisiert den Dalie64Controller aus einem als XmlNode-gespeicherten Zustand.
        /// </summary>
        /// <param name="xmlNode"></param>
        public void Initialize(XmlNode xmlNode)
        {
            // Only an element named XML_ROOTNAME is accepted; null or any other node leaves the
            // model untouched. Sections are applied in a fixed order because later passes resolve
            // stored indices into objects that were loaded earlier.
            if (xmlNode == null || xmlNode.Name != XML_ROOTNAME) return;
            Trace.Enter("Initialize", xmlNode.InnerXml);
            XmlElement xmlElements;
            // ETSECGs
            xmlElements = xmlNode[XML_NODE_ETSECGS];
            int index;
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    // Each child carries its slot in the index attribute. Entries with a missing,
                    // non-numeric or out-of-range index are skipped rather than failing the load;
                    // for example, index 64 is ignored because only 0 to 63 exist.
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < this.ECGs.Length)
                    {
                        ECGs[index].InitWithXml(xmlElement);
                        // Group membership is updated right after each ECG loads. Going through
                        // the Groups getter creates the group objects, which the Groups section
                        // then fills with their own data further down.
                        UpdateGroupAssignment(ECGs[index]);
                    }
                }
            }
            // DeviceECGs
            xmlElements = xmlNode[XML_NODE_DEVICEECGS];
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < this.DeviceECGs.Length)
                    {
                        DeviceECGs[index].InitWithXml(xmlElement);
                    }
                }
            }
            // Once both ECG sections are loaded, each ETS ECG with a non-negative DeviceECGIndex
            // is linked to the device ECG in that slot, since only the index is kept in the XML.
            foreach (ETSECG ecg in this.ECGs)
            {
                if (ecg.DeviceECGIndex >= 0)
                {
                    ecg.DeviceECG = this.DeviceECGs[ecg.DeviceECGIndex];
                }
            }
            // Groups
            xmlElements = xmlNode[XML_NODE_GROUPS];
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < this.Groups.Length)
                    {
                        Groups[index].InitWithXml(xmlElement);
                    }
                }
            }
            // Effects
            xmlElements = xmlNode[XML_NODE_EFFECTS];
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < this.Efx.Length)
                    {
                        Efx[index].InitWithXml(xmlElement);
                    }
                }
            }
            // fill empty effectStep.Items
            int itemIndex;
            // Effect steps restored from XML carry only an item type and an index. This pass
            // replaces them with the live Group or ETSECG objects loaded above, or with a new
            // EffectDelay for delay steps. A step whose index is beyond its list keeps no item.
            foreach (Effect efx in this.Efx)
            {
                foreach (EffectStep step in efx.Steps)
                {
                    if (step.Item == null && step.ItemType != null && step.ItemIndex >= 0)
                    {
                        itemIndex = step.ItemIndex;
                        if (step.ItemType == typeof(Group) && itemIndex < this.Groups.Length)
                        {
                            step.Item = this.Groups[itemIndex];
                        }
                        else if (step.ItemType == typeof(ETSECG) && itemIndex < this.ECGs.Length)
                        {
                            step.Item = this.ECGs[itemIndex];
                        }
                        else if (step.ItemType == typeof(EffectDelay))
                        {
                            step.Item = new EffectDelay();
                        }
                    }
                }
            }

            // Scenes
            xmlElements = xmlNode[XML_NODE_SCENES];
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < this.Scenes.Length)
                    {
                        this.Scenes[index].InitWithXml(xmlElement);
                    }
                }
            }
            // fill emty scenes_items
            foreach (Scene scene in this.Scenes)
            {
                // Scene items get the same index-to-object resolution as effect steps, limited to
                // groups and ETS ECGs.
                foreach (SceneItem item in scene.Items)
                {
                    if (item.Item == null && item.ItemType != null && item.ItemIndex >= 0)
                    {
                        itemIndex = item.ItemIndex;
                        if (item.ItemType == typeof(Group) && itemIndex < this.Groups.Length)
                        {
                            item.Item = this.Groups[itemIndex];
                        }
                        else if (item.ItemType == typeof(ETSECG) && itemIndex < this.ECGs.Length)
                        {
                            item.Item = this.ECGs[itemIndex];
                        }
                    }
                }
            }

            // Templates
            xmlElements = xmlNode[XML_NODE_TEMPLATES];
            if (xmlElements != null)
            {
                foreach (XmlElement xmlElement in xmlElements.ChildNodes)
                {
                    XmlAttribute xmlAttribute = xmlElement.Attributes[ControllerItem.XML_ATT_INDEX];
                    // Templates are bounded by MAX_TEMPLATES directly, and the Tpls access inside
                    // the loop creates the template list if it does not exist yet.
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && Int32.TryParse(xmlAttribute.Value, out index) && index >= 0 && index < Dalie64Controller.MAX_TEMPLATES)
                    {
                        Tpls[index].InitWithXml(xmlElement);
                    }
                }
            }
            Trace.Leave("Initialize");
        }

        /// <summary>
        /// Initialisiert den Dalie64Controller mit den Werten des ETSParameters
        /// </summary>
        /// <param name="etsParameter"></param>
        public void Initialize(ETSParameter etsParameter)
        {
            // A null parameter leaves the model unchanged. The root is stored so that IP, Port,
            // Serialize and ClearForReload can use it later.
            if (etsParameter == null) return;
            Trace.Enter("Initialize");
            _etsParameter = etsParameter;
            int indexECG = 0;
            int indexGroup = 0;

            // Children are used in their stored order. Each ECG-prefixed child goes to the next
            // ETS ECG slot and each group-prefixed child to the next group, so the third ECG
            // parameter binds to ECGs[2]. Children that match neither prefix nor the settings name
            // are ignored.
            foreach (ETSParameter childParameter in etsParameter.Children)
            {
                Trace.WriteLine("Initialize", childParameter.Name);
                if (childParameter.DeviceParameter.Name.StartsWith(ETSParameter.ETS_ECG_PREFIX)) // ETSECG?
                    ECGs[indexECG++].ETSParameter = childParameter;
                else if (childParameter.DeviceParameter.Name.StartsWith(ETSParameter.ETS_GROUP_PREFIX)) // Group
                    Groups[indexGroup++].ETSParameter = childParameter;
                else if (childParameter.DeviceParameter.Name == ETSParameter.ETS_SETTINGS_NAME) // Settings Parameter
                    _etsSettingsParameter = childParameter;
                    
            }
            // After the parameters are bound, each ECG is attached to or detached from a group
            // according to its group index.
            foreach (ETSECG ecg in _ecgs)
            {
                UpdateGroupAssignment(ecg);
            }
            Trace.Leave("Initialize");
        }

        /// <summary>
        /// Synchronisiert das Datenmodell mit den Daten im Dalie64-Gerät.
        /// </summary>
        public void Synchronize(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Reads only the device's sync property and compares it with the ETS model, recording
            // differences as TargetDeviceECG objects that Commissioning later sends; nothing is
            // written to the device here.
            if (connection == null) return;
            Trace.Enter("Synchronize");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            // Application.DoEvents processes pending window messages, so the progress display can
            // repaint between these blocking steps.
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(10);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(30);
            byte[] bytesEVG_SYNC = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, Dalie64Controller.MAX_ECGCOUNT);
            // If the reply length does not equal ByteCount for the sync property, the connection
            // is closed and the model is left as it was.
            if (bytesEVG_SYNC.Length != DeviceConnection.ByteCount(DeviceConnection.PropertyType.PropertyTypeEVG_Sync))
            {
                connection.Disconnect();
                return;
            }
            System.Text.StringBuilder sBytesEVG_SYNC = new System.Text.StringBuilder();
            foreach (var b in bytesEVG_SYNC) { sBytesEVG_SYNC.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("Synchronize",sBytesEVG_SYNC);
            // The sync property has two bytes per slot: the type byte with its flag bits, then the
            // group index. i advances by 2, so i / 2 is the slot; for example, i = 10 is slot 5,
            // with the type in byte 10 and the group in byte 11.
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT * 2; i += 2)
            {
                DeviceECG devEVG = this.DeviceECGs[i / 2]; //4 EVGs im Gerät pro EVG-Mirkoboard
                devEVG.GroupIndex = bytesEVG_SYNC[i + 1];
                // EVG-Type zu Devices-ECG setzen, ABER nur wenn verwendet!
                devEVG.Type = bytesEVG_SYNC[i] & 0x0F;

                //Converted to 0(00) 1(dali) 2(dali2) 10/20
                if (devEVG.Type == 1)
                {
                    // For type 1, the top bit of the raw byte selects converter type 2, otherwise
                    // 1. For example, 0x81 gives Type 1 with ConverterType 2, and 0x01 gives Type
                    // 1 with ConverterType 1.
                    if ((bytesEVG_SYNC[i] & 0x80) == 0x80)
                    {
                        devEVG.ConverterType = 2;
                        devEVG.Type = 1;
                    }
                    else
                    {
                        devEVG.ConverterType = 1;
                        devEVG.Type = 1;
                    }

                    if (bytesEVG_SYNC[i] == 0x20)
                        devEVG.GroupIndex = Group.GROUP_UNASSIGNED;
                }

                // DevEVG initialisieren mit Werten aus SYNC-Property
                ECGs[devEVG.Index].DeviceECG = null;
                // The ETS ECG in the same slot is unlinked first and receives the raw type byte,
                // so only slots whose group index passes the check below are linked again.
                ECGs[devEVG.Index].ExtendedType = bytesEVG_SYNC[i];
                // jetzt die andererseitige Zuordnung der Gruppe und der ETS-EVG zu Device-EVG im gleichen Schritt
                if (devEVG.GroupIndex <= Dalie64Controller.MAX_GROUPCOUNT)
                {
                    // Slots whose device group index is above MAX_GROUPCOUNT get neither a link
                    // nor a target. Where ETS and device disagree on whether the slot is type 1, a
                    // copy of the device ECG with group 32 becomes the target, and Commissioning
                    // sends that 32 unchanged.
                    ETSECG ecg = ECGs[devEVG.Index];
                    // wurde ein Dummy entfernt?
                    if (ecg.Type == 0x01 && devEVG.Type != 0x01)
                    {
                        ecg.TargetDeviceECG = new DeviceECG(devEVG);
                        ecg.TargetDeviceECG.GroupIndex = 32;
                    }
                    //wurde ein Dummy eingefügt?
                    else if (ecg.Type != 0x01 && devEVG.Type == 0x01)
                    {
                        ecg.TargetDeviceECG = new DeviceECG(devEVG);
                        ecg.TargetDeviceECG.GroupIndex = 32;
                    }
                    else
                    {
                        // When the types agree, the slot is linked. A target copy is made only if
                        // the ETS group differs from the device group; otherwise any earlier
                        // target is cleared, so repeated syncs leave no old targets on matching
                        // slots.
                        ecg.DeviceECG = devEVG;
                        if (ecg.GroupIndex != devEVG.GroupIndex)
                            ecg.TargetDeviceECG = new DeviceECG(devEVG);
                        else
                            ecg.TargetDeviceECG = null;
                    }
                }
            }
            Trace.Leave("Synchronize");
        }

        /// <summary>
        /// Synchronisiert das Datenmodell mit den Daten im Dalie64-Gerät, falls beim Sync
        /// beanstandet wird, dass ein EVG-Type von der ETS-Applikation nicht behandelt wird.
        /// Dann kann man einfach überschreiben.
        /// </summary>
        public void SynchronizeETS(IPDeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Unlike Synchronize, this copies the device state into the ETS model instead of
            // recording targets: group indices come straight from the device, and type mismatches
            // are offered to the user one ECG at a time.
            if (connection == null) return;
            Trace.Enter("SynchronizeETS");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(10);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(30);
            byte[] bytesEVG_SYNC = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(90);
            if (bytesEVG_SYNC.Length != DeviceConnection.ByteCount(DeviceConnection.PropertyType.PropertyTypeEVG_Sync))
            {
                connection.Disconnect();
                return;
            }
            System.Text.StringBuilder sBytesEVG_SYNC = new System.Text.StringBuilder();
            foreach (var b in bytesEVG_SYNC) { sBytesEVG_SYNC.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("SynchronizeETS", sBytesEVG_SYNC);
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT * 2; i += 2)
            {
                ETSECG ecg = this.ECGs[i / 2]; //4 EVGs im Gerät pro EVG-Mirkoboard
                // ECGSelect becomes 0 when the device group byte is above 32 and 1 otherwise; for
                // example, 255 gives 0 and 5 gives 1.
                ecg.GroupIndex = bytesEVG_SYNC[i + 1];
                if (bytesEVG_SYNC[i + 1] > 32)
                    ecg.ECGSelect = 0;
                else
                    ecg.ECGSelect = 1;

                // The user is asked only when three things hold: the raw byte differs from the
                // model's combined value (Type, with bit 7 set for ConverterType 2), it is not
                // 0xFF, and its low nibble differs from Type. With Type 1 and ConverterType 2 the
                // combined value is 0x81, so a device byte of 0x81 or 0x01 asks nothing, while
                // 0x06 asks.
                if (bytesEVG_SYNC[i] != (ecg.Type | ((ecg.ConverterType - 1) << 7)) && bytesEVG_SYNC[i] != 0xFF && (bytesEVG_SYNC[i] & 0x0F) != ecg.Type)
                {
                    string message = String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNC_EVGTYPE", "Would you change the EVG type of '{0}'"), ecg.Name);
                    if (System.Windows.Forms.MessageBox.Show(
                        message,
                        Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNC", "Synchronization"),
                        System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        //this Part is very important for loadedConverted
                        ecg.ExtendedType = bytesEVG_SYNC[i];
                        // Accepting copies the raw byte, uses its low nibble as Type and maps its
                        // top bit to converter type 2 or 1, the same decoding Synchronize applies
                        // to device ECGs.
                        ecg.Type = bytesEVG_SYNC[i] & 0x0F;
                        //Its Converted?
                        if ((bytesEVG_SYNC[i] & 0x80) == 0x80)
                            ecg.ConverterType = 2;
                        else
                            ecg.ConverterType = 1;
                    }
                }
            }
            // Group membership is refreshed here because GroupIndex was overwritten for every
            // slot.
            foreach (ETSECG ecg in _ecgs)
            {
                UpdateGroupAssignment(ecg);
            }
            Trace.Leave("SynchronizeETS");
        }

        /// <summary>
        /// Schreibt ECG- und Gruppenbezeichnungen aus dem Datenmodell in das Dali64-Gerät.
        /// </summary>
        public void WriteDescription(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Builds fixed 10-byte name fields from Description for the 64 ECGs and 16 groups and
            // writes them. Longer names are cut at 10 characters, and shorter ones leave the rest
            // of the field zero. Write uses DevDescription for the same properties.
            if (connection == null) return;
            int cECGbytes = Dalie64Controller.MAX_ECGCOUNT * 10;
            int cGROUPbytes = Dalie64Controller.MAX_GROUPCOUNT * 10;
            byte[] bytesEVG_Name = new byte[cECGbytes];
            byte[] bytesGRP_Name = new byte[cGROUPbytes];
            Trace.Enter("Description");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(10);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(30);

            // Name-Strings
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                ETSECG ecg = this.ECGs[i];
                if (ecg.Description != null)
                {
                    // Each character is cast directly to a byte, so the name is sent one byte per
                    // character rather than through a text encoding.
                    int len = Math.Min(10, ecg.Description.Length);
                    for (int x = 0; x < len; x++)
                        bytesEVG_Name[i * 10 + x] = (byte)ecg.Description[x];
                }
            }
            for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
            {
                Group group = Groups[i];
                if (group.Description != null)
                {
                    int len = Math.Min(10, group.Description.Length);
                    for (int x = 0; x < len; x++)
                        bytesGRP_Name[i * 10 + x] = (byte)group.Description[x];
                }
            }
            // Write 
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, bytesEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(60);
            // A 500 ms pause separates the two property writes, as it does between consecutive
            // device properties elsewhere in this class.
            System.Threading.Thread.Sleep(500);
            // Write 
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, bytesGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);
            Trace.Leave("WriteDescription");
        }

        /// <summary>
        /// Schreibt alle Einstellungen des Dalie64Controllers in das angeschlossene Dali64IP-Gerät.
        /// </summary>
        public void Commissioning(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Sends the targets recorded by Synchronize as one swap record per slot, starts device
            // command 0x18, waits for it to finish, and then writes the ECG and group names. On
            // failure it throws before the names are written and leaves the targets set.
            if (connection == null) return;
            Trace.Enter("Commissioning");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(10);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(30);
            // SEND DEVICESWAP-PROPERTY
            byte[] bytesChange = new byte[2 * MAX_ECGCOUNT];
            // Swap record per slot: byte 0 is the target device slot and byte 1 the group. A group
            // of 32 passes through, a negative ETS group becomes 16, and bit 7 is set when the
            // target type is 255. For example, target slot 3 with ETS group 5 and type 255 gives
            // 03 85.
            for (int i = 0; i < MAX_ECGCOUNT; i++)
            {
                ETSECG ecg = this.ECGs[i];
                if (ecg.TargetDeviceECG != null)
                {
                    bytesChange[2 * i] = (byte)ecg.TargetDeviceECG.Index;
                    if (ecg.TargetDeviceECG.GroupIndex == 32)
                        bytesChange[2 * i + 1] = 32;
                    else
                        bytesChange[2 * i + 1] = (ecg.GroupIndex >= 0) ? (byte)ecg.GroupIndex : (byte)16;
                    //Bit7 definiert den DT6 bzw DT8 Type, Bit 0-6 beinhlatet den Gruppennummer
                    //Bit7 = true, dann DT6, sonst DT8
                    if (ecg.TargetDeviceECG.Type == 255)
                        bytesChange[2 * i + 1] |= 0x80; //True Dt6, Oder Dt8!
                }
                else
                {
                    // Slots without a target get 0xFF 0xFF.
                    bytesChange[2 * i] = 0xff;
                    bytesChange[2 * i + 1] = 0xff;
                }
                Trace.WriteLine("Commissioning", String.Format("{0} {1} {2}", i, bytesChange[2 * i], bytesChange[2 * i + 1]));
            }
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeDeviceSwap, bytesChange, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(40);
            System.Threading.Thread.Sleep(500);
            // SEND COMMAND=0x18
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, new byte[3] { 0x18, 0x00, 0x00 }, 1);
            progressIndicator.SetProgressValue(50);
            System.Windows.Forms.Application.DoEvents();
            // WARTEN BIS COM18 ERLEDIGT IST
            byte[] bytes = new byte[3] { 0x18, 0x00, 0x00 };
            // bytes starts with 0x18, so the loop runs at least once. It polls every 5 s until the
            // device's first status byte is 0xFF or 0x00, or until 240 s have passed.
            DateTime now = DateTime.Now;
            System.TimeSpan timeout = new TimeSpan(0, 0, 240); //240s = 4min
            int progress = 0;

            //nacheinander werden EVG bearbeitet> geht schnell bei einigen EVG ein wenig länger
            while (bytes[0] != 0xFF && bytes[0] != 0x00 && DateTime.Now.Subtract(now) < timeout)
            {
                System.Threading.Thread.Sleep(5000);
                System.Windows.Forms.Application.DoEvents();

                // A failed read is ignored and the loop waits for the next poll, still bounded by
                // the timeout; after a good read, bytes[1] is shown as the count of commissioned
                // ECGs.
                try
                {
                    bytes = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1, true);
                }
                catch
                {
                    continue; //let wait
                }
                System.Windows.Forms.Application.DoEvents();
                progressIndicator.SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_COMMISSIONECG", "Commissioned EVGs...{0}"), bytes[1].ToString()));
                progressIndicator.SetProgressValue(50 + (progress++) * 5);
                System.Windows.Forms.Application.DoEvents();
            }

            //0 ist OK!
            if (bytes[0] != 0x00)
            {
                //erneute Bestätigung Mit COM18
                bytes = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1, false);
            }

            // A non-zero status after the loop is read once more. Only 0x00 counts as success and
            // clears every target; any other final value, including 0xFF, resets the progress
            // display and throws ArgumentException with the message Com18Failed.
            if (bytes[0] == 0x00) //Ok
            {
                foreach (ETSECG ecg in this.ECGs)
                {
                    ecg.TargetDeviceECG = null;
                }
            }
            else //alle anderen = Kaput!
            {
                progressIndicator.SetProgressValue(0);
                progressIndicator.SetProgressText("");
                throw new ArgumentException("Com18Failed");
            }
            // Bezeichnungen schreiben
            byte[] bytesEVG_Name = new byte[Dalie64Controller.MAX_ECGCOUNT * 10];
            byte[] bytesGRP_Name = new byte[Dalie64Controller.MAX_GROUPCOUNT * 10];
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Writing to device"));
            System.Windows.Forms.Application.DoEvents();
            progressIndicator.SetProgressValue(30);
            // After a successful swap, names are packed exactly as in WriteDescription: from
            // Description, one byte per character, 10 bytes per entry.
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                ETSECG ecg = this.ECGs[i];
                if (ecg.Description != null)
                {
                    int len = Math.Min(10, ecg.Description.Length);
                    for (int x = 0; x < len; x++)
                        bytesEVG_Name[i * 10 + x] = (byte)ecg.Description[x];
                }
            }
            for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
            {
                Group group = Groups[i];
                if (group.Description != null)
                {
                    int len = Math.Min(10, group.Description.Length);
                    for (int x = 0; x < len; x++)
                        bytesGRP_Name[i * 10 + x] = (byte)group.Description[x];
                }
            }
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITENAMES", "Write Description"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, bytesEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(60);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, bytesGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);
            Trace.Leave("Commissioning");
        }

        /// <summary>
        /// Liest ECG- und Gruppen-Bezeichnungen aus dem Dali64-Gerät in das Datenmodell.
        /// </summary>
        public void ReadDescription(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Unlike Synchronize, this opens and closes the connection itself. Each name occupies
            // 10 bytes; bytes below 32, including the zero padding, are dropped and the rest is
            // decoded as UTF-8 into Description.
            if (connection == null) return;
            Trace.Enter("ReadDescription");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(5);
            System.Windows.Forms.Application.DoEvents();
            connection.Connect();
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READECG", "Reading ECG Names"));
            progressIndicator.SetProgressValue(25);
            System.Windows.Forms.Application.DoEvents();
            byte[] bytesEVG_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(70);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READGRP", "Reading Group Names"));
            System.Windows.Forms.Application.DoEvents();
            byte[] bytesGRP_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);
            progressIndicator.SetProgressValue(90);
            System.Windows.Forms.Application.DoEvents();

            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                ECG ecg = this.ECGs[i];
                if (ecg != null)
                {
                    // Stops early when the reply is shorter than 10 bytes per ECG, leaving the
                    // remaining ECG names unchanged.
                    if (i * 10 + 10 > bytesEVG_Name.Length) break;
                    List<System.Byte> chars = new List<System.Byte>();
                    for (int j = i * 10; j < i * 10 + 10; j++)
                    {
                        System.Byte c = bytesEVG_Name[j];
                        // For example, "Lamp" followed by six zero bytes gives the name "Lamp",
                        // because the zeros are skipped.
                        if (c >= 32) chars.Add(c); // nur wenn lesbar
                    }
                    string ecgName = enc.GetString(chars.ToArray());
                    ecg.Description = ecgName;
                    Trace.WriteLine("ReadDescription", "{0}", ecgName);
                }
            }
            for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
            {
                if (i * 10 + 10 > bytesGRP_Name.Length) break;
                List<System.Byte> chars = new List<System.Byte>();
                for (int j = i * 10; j < i * 10 + 10; j++)
                {
                    System.Byte c = bytesGRP_Name[j];
                    if (c >= 32) chars.Add(c); // nur wenn lesbar
                }
                string grpName = enc.GetString(chars.ToArray());
                Group group = Groups[i];
                group.Description = grpName;
            }
            connection.Disconnect();
            Trace.Leave("ReadDescription");
        }

        /// <summary>
        /// Liest alle Einstellungen aus dem angeschlossene Dali64IP-Gerät in das Datenmodell.
        /// </summary>
        public void ReadAll(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Full read of the device into the model. The model is reset and rebound to the ETS
            // parameters first. All raw properties are then read with 500 ms pauses and the
            // connection is closed, and only after that are the buffers decoded, so an exception
            // while reading leaves the freshly reset model.
            if (connection == null) return;
            Trace.Enter("ReadAll");
            ClearForReload();
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(1);
            System.Windows.Forms.Application.DoEvents();
            connection.Connect();
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READDEVICE", "Reading from device"));
            progressIndicator.SetProgressValue(5);
            System.Windows.Forms.Application.DoEvents();
            // The decoding below expects 2 bytes per ECG for sync, 8 per ECG for ETS and Prop, 10
            // per name, a 10-byte assign record per scene, 16 group values and 64 ECG values per
            // scene, and 4 bytes per effect step.
            byte[] bytesEVG_Sync = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, Dalie64Controller.MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
            byte[] bytesEVG_ETS = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_ETS, Dalie64Controller.MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
            progressIndicator.SetProgressValue(10);
            byte[] bytesEVG_Prop = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Prop, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(20);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READECG", "Reading ECG Names"));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            byte[] bytesEVG_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(35);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READGRP", "Reading Group Names"));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            byte[] bytesGRP_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);
            progressIndicator.SetProgressValue(40);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READSCENES", "Reading Scenes"));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            byte[] bytesScene_Name = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_Name, Dalie64Controller.MAX_SCENECOUNT);
            progressIndicator.SetProgressValue(50);
            System.Threading.Thread.Sleep(500);
            byte[] bytesScene_Assign = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_Assign, Dalie64Controller.MAX_SCENECOUNT);
            System.Threading.Thread.Sleep(500);
            byte[] bytesScene_DimmTime = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_DimmTime, Dalie64Controller.MAX_SCENECOUNT);
            progressIndicator.SetProgressValue(60);
            System.Threading.Thread.Sleep(500);
            byte[] bytesScene_GroupValue = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_GroupValue, (ushort)(Dalie64Controller.MAX_SCENECOUNT * 2));
            progressIndicator.SetProgressValue(70);
            System.Threading.Thread.Sleep(500);
            byte[] bytesScene_EVGValue = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeScene_EVGValue, (ushort)(Dalie64Controller.MAX_SCENECOUNT * 8));
            progressIndicator.SetProgressValue(75);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READEFFECTS", "Reading Effects"));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            byte[] bytesEFX_Step = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Step, Dalie64Controller.MAX_EFXSTEPCOUNT);
            progressIndicator.SetProgressValue(85);
            System.Threading.Thread.Sleep(500);
            byte[] bytesEFX_Mode = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Mode, Dalie64Controller.MAX_EFXCOUNT);
            progressIndicator.SetProgressValue(90);
            System.Threading.Thread.Sleep(500);
            //Bytearray für Dali-V2 (Templates)
            byte[] bytesColourC_Event = null;
            byte[] bytesColourC_Assign = null;
            byte[] bytesTestResult = null;

            //nur prüfen, wenn Dali vorhanden!
            Firmware fw = GetFirmware(connection);
            // Template events, assignments and colour temperature test results are read only when
            // the firmware reports template support. Otherwise their buffers stay null, and the
            // template and colour steps below are skipped.
            if (fw.HasTemplates)
            {
                System.Threading.Thread.Sleep(500);
                bytesColourC_Event = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeColourC_Event, Dalie64Controller.MAX_TPLCOMMANDS);
                progressIndicator.SetProgressValue(95);
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                bytesColourC_Assign = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeColourC_Assign, Dalie64Controller.MAX_TEMPLATES);
                progressIndicator.SetProgressValue(98);
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(500);
                bytesTestResult = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeTestResult, Dalie64Controller.MAX_ECGCOUNT);
                System.Windows.Forms.Application.DoEvents();
            }
            connection.Disconnect();
            // Only the ETS buffer is length-checked, against 64 times 8 = 512 bytes. On a mismatch
            // the method returns with the model as ClearForReload left it, before progress reaches
            // 100.
            if (bytesEVG_ETS == null || bytesEVG_ETS.Length != MAX_ECGCOUNT * 8) return;

            //mächtig Trace
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var b in bytesEVG_Sync) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEVG_SYNC: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEVG_ETS) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEVG_ETS: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEVG_Prop) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEVG_Prop: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEVG_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEVG_Name: " + sb);
            sb.Length = 0;
            foreach (var b in bytesGRP_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesGRP_Name: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesScene_Name: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_Assign) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesScene_Assign: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_DimmTime) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesScene_DimmTime: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_GroupValue) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesScene_GroupValue: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_EVGValue) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesScene_EVGValue: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEFX_Step) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEFX_Step: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEFX_Mode) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("ReadAll", "bytesEFX_Mode: " + sb);
            //DALI_V2 - READ TEMPLATES 
            if (bytesColourC_Event != null && bytesColourC_Assign != null)
            {
                sb.Length = 0;
                foreach (var b in bytesColourC_Event) { sb.AppendFormat("{0:x2} ", b); }
                Trace.WriteLine("ReadAll", "bytesColourC_Event: " + sb);
                sb.Length = 0;
                foreach (var b in bytesColourC_Assign) { sb.AppendFormat("{0:x2} ", b); }
                Trace.WriteLine("ReadAll", "bytesColourC_Assign: " + sb);
            }

            // Progress 100%
            progressIndicator.SetProgressValue(100);
            //
            // ECGs      
            //
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            // ECG-Sync properties
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT * 2; i += 2)
            {
                // Decodes the sync property like Synchronize, but also stores the device group and
                // raw type on the ETS ECG as DevGIndex and ExtendedType, and links without
                // creating targets.
                DeviceECG devEVG = this.DeviceECGs[i / 2]; //4 EVGs im Gerät pro EVG-Mirkoboard
                devEVG.GroupIndex = bytesEVG_Sync[i + 1];
                ETSECG etsEVG = this.ECGs[devEVG.Index];
                etsEVG.DevGIndex = bytesEVG_Sync[i + 1];
                etsEVG.ExtendedType = bytesEVG_Sync[i];
                // EVG-Type zu Devices-ECG setzen, ABER nur wenn verwendet!
                devEVG.Type = etsEVG.ExtendedType & 0x0F;

                //Converted to 0(00) 1(dali) 2(dali2) 10/20
                if ((devEVG.Type & 0x7F) == 0x01)
                {
                    if ((bytesEVG_Sync[i] & 0x80) == 0x80)
                    {
                        devEVG.ConverterType = 2;
                        devEVG.Type = 1;
                    }
                    else
                    {
                        devEVG.ConverterType = 1;
                        devEVG.Type = 1;
                    }

                    // Bei UnAssigned
                    if (bytesEVG_Sync[i] == 0x20)
                        devEVG.GroupIndex = Group.GROUP_UNASSIGNED;
                }

                this.ECGs[devEVG.Index].DeviceECG = null;
                // Device group indices up to MAX_GROUPCOUNT link the ETS ECG to the device slot
                // and copy the group index over; larger values leave it unlinked with its ETS
                // group unchanged.
                if (devEVG.GroupIndex <= Dalie64Controller.MAX_GROUPCOUNT)
                {
                    etsEVG.DeviceECG = devEVG;
                    etsEVG.GroupIndex = devEVG.GroupIndex;
                }
            }
            // ECG-ETS properties
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                // ETS bytes 3 to 6 hold the lamp lifetime big-endian, so 00 00 01 2C gives 300,
                // and byte 7 holds MaxBurnin. The Prop record uses the same 8-byte stride: bytes 0
                // to 2 are the 24-bit address, byte 3 is MinValue, and bytes 4 to 7 are the run
                // hours, also big-endian.
                ETSECG ecg = this.ECGs[i];
                int etsIndex = i * 8;
                //***
                ecg.LampLifeTime = (bytesEVG_ETS[etsIndex + 3] << 24)
                                    | (bytesEVG_ETS[etsIndex + 4] << 16)
                                    | (bytesEVG_ETS[etsIndex + 5] << 8)
                                    | bytesEVG_ETS[etsIndex + 6];
                ecg.MaxBurnin = bytesEVG_ETS[etsIndex + 7];
                //***
                ecg.Address = (bytesEVG_Prop[etsIndex] << 16)
                              | (bytesEVG_Prop[etsIndex + 1] << 8)
                              | bytesEVG_Prop[etsIndex + 2];
                ecg.MinValue = bytesEVG_Prop[etsIndex + 3];
                ecg.CurrentRunHour = (bytesEVG_Prop[etsIndex + 4] << 24)
                                      | (bytesEVG_Prop[etsIndex + 5] << 16)
                                      | (bytesEVG_Prop[etsIndex + 6] << 8)
                                      | bytesEVG_Prop[etsIndex + 7];

                // DALI V2 - TPL Filling!
                //
                // War die Abfrage erfolgreich -> bytesTestResult Array für 64 EVGs und je 2 Bytes für MIN/MAX - COL_T!
                if (bytesTestResult != null && bytesTestResult.Length > (i * 10 + 3)) // -> Wenn DALIv1, dann die Abfrage nicht machen!
                {
                    //lesen ColourT Results aus Array 
                    if ((ecg.ExtendedType & 0x28) == 0x28)
                    {
                        //Grenzwerte für ColourT
                        //es gilt: Kelvin = 1.000.000 / MinColourT
                        short b = (short)((bytesTestResult[i * 10 + 1] << 8) | bytesTestResult[i * 10 + 0]);
                        // Test results use 10 bytes per ECG and are decoded only for ECGs whose
                        // ExtendedType has both bits of 0x28 set. Bytes 0-1 and 2-3 are
                        // little-endian values converted as 1,000,000 / value, so FA 00 = 250
                        // gives 4000 K. Zero, or a value that turns negative in the short cast,
                        // gives 1.
                        if (b > 0)
                            ecg.MinColorT = (int)Math.Round(1.0e+6 / b);
                        else
                            ecg.MinColorT = 1;

                        b = (short)((bytesTestResult[i * 10 + 3] << 8) | bytesTestResult[i * 10 + 2]);
                        if (b > 0)
                            ecg.MaxColorT = (int)Math.Round(1.0e+6 / b);
                        else
                            ecg.MaxColorT = 1;
                    }
                }
                // Name!
                //***
                List<System.Byte> chars = new List<System.Byte>();
                // ECG names go into DevDescription here, not Description. Bytes below 32 are
                // dropped before UTF-8 decoding, and a decoding failure leaves the previous text
                // in place.
                for (int j = i * 10; j < i * 10 + 10; j++)
                {
                    System.Byte c = bytesEVG_Name[j];
                    if (c >= 32) chars.Add(c); // nur wenn lesbar
                }
                try
                {
                    string ecgName = enc.GetString(chars.ToArray());
                    ecg.DevDescription = ecgName;
                    Trace.WriteLine("ReadAll", "evg.Desciption = {0}", new object[] { ecgName });
                }
                catch { }
            }
            //
            // Groups
            //
            for (int i = 0; i < MAX_GROUPCOUNT; i++)
            {
                // Group names follow the same 10-byte rule and also fill DevDescription; a short
                // reply ends the loop early.
                if (i * 10 + 10 > bytesGRP_Name.Length) break;
                List<System.Byte> chars = new List<System.Byte>();
                for (int j = i * 10; j < i * 10 + 10; j++)
                {
                    System.Byte c = bytesGRP_Name[j];
                    if (c >= 32) chars.Add(c); // nur wenn lesbar
                }
                string grpName = enc.GetString(chars.ToArray());
                Group group = this.Groups[i];
                group.DevDescription = grpName;
            }
            //
            // Scenes
            //
            for (int i = 0; i < Dalie64Controller.MAX_SCENECOUNT; i++)
            {
                // Each scene is rebuilt from scratch: its items are cleared, the dim time byte is
                // cast to TimeSpanEnum, and the 10-byte name is decoded into Description.
                Scene sce = this.Scenes[i];
                sce.Items.Clear();
                sce.DimmTimeSpan = (TimeSpanEnum)bytesScene_DimmTime[i];
                List<System.Byte> chars = new List<System.Byte>();
                for (int j = i * 10; j < i * 10 + 10; j++)
                {
                    System.Byte c = bytesScene_Name[j];
                    if (c >= 32) chars.Add(c); // nur wenn lesbar
                }
                string sceName = enc.GetString(chars.ToArray());
                sce.Description = sceName;
                Trace.WriteLine("ReadAll", "scene.Desciption = {0}", new object[] { sceName });
                for (int j = 0; j < Dalie64Controller.MAX_GROUPCOUNT; j++)
                {
                    // Bytes 0 and 1 of the scene's 10-byte assign record are a 16-bit group mask,
                    // byte 0 for groups 0 to 7 and byte 1 for groups 8 to 15. A set bit takes the
                    // value from the scene's 16-byte block in GroupValue; for example, group 10 of
                    // scene 2 checks bit 2 of byte 21 and reads value index 42.
                    int grpValue = Group.GROUP_UNASSIGNED; // Maybe none
                    //1. Teil der Assignmentmaske bestimmt Zuordnung
                    if (j < 8 && (bytesScene_Assign[i * 10] & (1 << j)) != 0)
                    {
                        grpValue = bytesScene_GroupValue[i * Dalie64Controller.MAX_GROUPCOUNT + j];
                    }
                    else if (j >= 8 && (bytesScene_Assign[i * 10 + 1] & (1 << (j - 8))) != 0)
                    {
                        grpValue = bytesScene_GroupValue[i * Dalie64Controller.MAX_GROUPCOUNT + j];
                    }
                    if (grpValue >= 0)
                    {
                        SceneItem item = new SceneItem();
                        item.Item = this.Groups[j];
                        item.Value = (byte)grpValue;
                        sce.Items.Add(item);
                    }
                }
                for (int j = 0; j < Dalie64Controller.MAX_ECGCOUNT; j++)
                {
                    int etsVal = -1;
                    // Bytes 2 to 9 of the assign record are a 64-bit ECG mask with eight ECGs per
                    // byte. For example, ECG 19 of scene 2 checks bit 3 of byte 2*10+2+2 = 24 and
                    // reads value index 2*64+19 = 147.
                    int etsIndex = i * 10 + (j / 8) + 2; // 2 exta Bytes + ggf +1...
                    int etsBit = j % 8;
                    if ((bytesScene_Assign[etsIndex] & (1 << etsBit)) != 0)
                    {
                        etsVal = bytesScene_EVGValue[i * Dalie64Controller.MAX_ECGCOUNT + j];
                    }
                    if (etsVal >= 0)
                    {
                        SceneItem item = new SceneItem();
                        item.Item = this.ECGs[j];
                        item.Value = (byte)etsVal;
                        sce.Items.Add(item);
                    }
                }
            }
            //
            // Effect
            //
            for (int i = 0; i < Dalie64Controller.MAX_EFXCOUNT; i++)
            {
                // Effect modes are one byte per effect, in effect order.
                Effect efx = this.Efx[i];
                efx.Mode = bytesEFX_Mode[i];
            }
            for (int i = 0; i < Dalie64Controller.MAX_EFXSTEPCOUNT; i++)
            {
                // Each of the 500 step records has 4 bytes: effect index, item, value and time.
                // Records whose effect index is 16 or more, such as the 0xFF filler WriteEffects
                // writes after the last step, are skipped; the others are appended in order to
                // their effect.
                int efxIndex = bytesEFX_Step[i * 4];
                if (efxIndex < Dalie64Controller.MAX_EFXCOUNT)
                {
                    Effect efx = this.Efx[efxIndex];
                    EffectStep step = new EffectStep();
                    byte byteItem = bytesEFX_Step[i * 4 + 1];
                    // Item byte: bit 7 means a delay; otherwise bit 6 means an ECG numbered by the
                    // low 6 bits, and without it the low 6 bits number a group. So 0x45 is ECG 5
                    // and 0x03 is group 3.
                    if ((byteItem & 0x80) != 0)
                    {
                        step.Item = new EffectDelay();
                    }
                    else if ((byteItem & 0x40) != 0)
                    {
                        step.Item = this.ECGs[byteItem & 0x3F];
                    }
                    else
                    {
                        step.Item = this.Groups[byteItem & 0x3F];
                    }
                    // The stored value from 0 to 255 becomes a percentage: 128 gives 128 times 100
                    // / 255 = 50.2, rounded to 50. The time byte is multiplied by 10 before the
                    // cast, the inverse of WriteEffects dividing by 10.
                    step.ValuePercent = (byte)Math.Round(bytesEFX_Step[i * 4 + 2] * 100.0f / 255.0f);
                    step.TimeSpan = (TimeSpanEnum)(bytesEFX_Step[i * 4 + 3] * 10);
                    efx.Steps.Add(step);
                }
            }
            // Templates (nur, wenn vorhanden)
            if (bytesColourC_Event != null && bytesColourC_Assign != null)
            {
                //erstmal prüfen, ob schon TimeModeObjekt, wenn nein, dann initialisieren erstmal
                if (_tplList != null && _tplList.Count > 0)
                {
                    // The template list is discarded and rebuilt with 16 empty templates, so
                    // commands from an earlier read or load cannot pile up.
                    _tplList.Clear();
                    _tplList = null;
                }

                //immer neu (frische Werte)
                _tplList = new List<Templates.Tpl>(Dalie64Controller.MAX_TEMPLATES);
                for (int i = 0; i < Dalie64Controller.MAX_TEMPLATES; i++)
                {
                    _tplList.Add(new Templates.Tpl(i));
                }
                //
                //Aus dem Event-Array die einzelnen Tpls Befüllen
                for (int i = 0; i < Dalie64Controller.MAX_TPLCOMMANDS * 10; i += 10)
                {
                    // Event records are 10 bytes: template index, function, four value bytes, fade
                    // time, day time, weekdays and mode. The loop stops at the first record with
                    // an index of 16 or more, a function of 0, or a function past ColourRGBW, so a
                    // zero-filled tail ends the list.
                    byte ChannelOrTplIndex = bytesColourC_Event[i];
                    byte FunctionCall = bytesColourC_Event[i + 1];

                    //nichts gesetzt = Dann sind wir fertig, da nicht sortiert!
                    if (ChannelOrTplIndex >= Dalie64Controller.MAX_TEMPLATES || FunctionCall == 0 || FunctionCall > (byte)Templates.TplFunc.ColourRGBW)
                        break;

                    Templates.TplCmd tplCmd = new Templates.TplCmd(ChannelOrTplIndex, (Templates.TplFunc)FunctionCall);
                    tplCmd.setValue(new byte[] { 
                                               bytesColourC_Event[i + 2], 
                                               bytesColourC_Event[i + 3], 
                                               bytesColourC_Event[i + 4], 
                                               bytesColourC_Event[i + 5] })
                                                .setFadeTime(bytesColourC_Event[i + 6])
                                                .setDayTime(bytesColourC_Event[i + 7])
                                                .setWeekdays(bytesColourC_Event[i + 8]);

                    //Hinzufügen!
                    _tplList[ChannelOrTplIndex].Commands.Add(tplCmd);

                    //TplMode 
                    Templates.TplMode mode = Templates.TplMode.Disabled;
                    try
                    {
                        mode = (Templates.TplMode)(bytesColourC_Event[i + 9]);
                    }
                    catch
                    {
                        mode = Templates.TplMode.Disabled;
                    }
                    // A template keeps the first non-Disabled mode found among its commands; later
                    // records with another mode do not overwrite it.
                    if (this._tplList[ChannelOrTplIndex].Mode != mode)
                        if (this._tplList[ChannelOrTplIndex].Mode == Templates.TplMode.Disabled)
                            this._tplList[ChannelOrTplIndex].Mode = mode; //nur bei Unterschied!
                }
                //Array der Template-Zugehörigkeit zu den bis zu 64 EVG 8 Byte pro Template
                for (int i = 0; i < Dalie64Controller.MAX_TEMPLATES; i++)
                {
                    // Membership comes from the assign property, with setMembers taking template
                    // i's part of the shared buffer.
                    this._tplList[i].setMembers(bytesColourC_Assign, i);
                }
                //Achtung, hier erfolgt ein Recall für die Daten im Dalie64, die gelesen wurden:
                //siehe auch TemplatesView.cs und Event RecallBtn_Click
                Templates.TemplatesView.MarkForInitialize();
            }

            //nicht vergessen!
            foreach (ETSECG ecg in _ecgs)
            {
                // Group membership is rebuilt last, after the sync pass has set every ECG's group
                // index.
                UpdateGroupAssignment(ecg);
            }
            Trace.Leave("ReadAll");
        }

        /// <summary>
        /// Schreibt alle Einstellungen des Dalie64Controllers in das angeschlossene Dali64IP-Gerät.
        /// </summary>
        public void Write(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Writes the ECG and group properties, then scenes, effects and, when supported,
            // templates. WriteScenes and WriteEffects connect, disconnect and reset the progress
            // display themselves, so progress starts over during this call.
            if (connection == null) return;
            Trace.Enter("Write");
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(1);
            System.Windows.Forms.Application.DoEvents();
            connection.Connect();
            // ALLE ARRAYS DEKLARIEREN = PARAMETER
            byte[] bytesChange = new byte[Dalie64Controller.MAX_ECGCOUNT * 2];
            byte[] bytesEVG_ETS = new byte[Dalie64Controller.MAX_ECGCOUNT * 8];
            byte[] bytesEVG_Prop = new byte[Dalie64Controller.MAX_ECGCOUNT * 8];
            byte[] bytesEVG_Name = new byte[Dalie64Controller.MAX_ECGCOUNT * 10];
            byte[] bytesGRP_Name = new byte[Dalie64Controller.MAX_GROUPCOUNT * 10];
            //Wenn DALI_V1 null bleiben lassen
            byte[] bytesTestResult = null;

            // !ECGs

            //prüfen, ob DALIv1 (kein Templates)
            Firmware fw = GetFirmware(connection);
            // Firmware is read before packing because the colour temperature buffer is built only
            // for template-capable devices.
            bool supportsTemplates = fw.HasTemplates;

            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                // a is the offset into the 8-byte ETS and Prop records and b the offset into the
                // 2-byte sync record; for example, ECG 5 uses bytes 40 to 47 and 10 to 11.
                int a = i * 8;
                int b = i * 2;
                //
                ETSECG evg = this.ECGs[i];

                //ECG Properties
                bytesChange[b + 0] = (byte)evg.ExtendedType;
                bytesChange[b + 1] = (byte)evg.DevGIndex;

                //ECG ETS properties
                bytesEVG_ETS[a + 0] = (byte)evg.ExtendedType;
                // ETS record layout: raw type, emergency flag as 1 or 0, device group index,
                // lifetime in four big-endian bytes, then MaxBurnin. ReadAll decodes only bytes 3
                // to 7 of it.
                bytesEVG_ETS[a + 1] = (byte)(evg.IsEmergencyLamp ? 1 : 0);
                bytesEVG_ETS[a + 2] = (byte)evg.DevGIndex;
                // Integer LampLifetime in Lamp Life Time aufteilen
                bytesEVG_ETS[a + 3] = (byte)((evg.LampLifeTime & 0xFF000000) >> 24);
                // For example, a LampLifeTime of 300 = 0x0000012C is stored as 00 00 01 2C.
                bytesEVG_ETS[a + 4] = (byte)((evg.LampLifeTime & 0x00FF0000) >> 16);
                bytesEVG_ETS[a + 5] = (byte)((evg.LampLifeTime & 0x0000FF00) >> 8);
                bytesEVG_ETS[a + 6] = (byte)((evg.LampLifeTime & 0x000000FF));
                // EmergencyLampProperty
                bytesEVG_ETS[a + 7] = (byte)evg.MaxBurnin;
                //

                //ECG Properties die nicht in ETS eingeblendet werden!
                bytesEVG_Prop[a + 0] = (byte)((evg.Address & 0x00FF0000) >> 16);
                // Only the low 24 bits of Address are sent, as three big-endian bytes; the run
                // hours follow as four big-endian bytes.
                bytesEVG_Prop[a + 1] = (byte)((evg.Address & 0x0000FF00) >> 8);
                bytesEVG_Prop[a + 2] = (byte)((evg.Address & 0x000000FF));
                bytesEVG_Prop[a + 3] = (byte)evg.MinValue;

                bytesEVG_Prop[a + 4] = (byte)((evg.CurrentRunHour >> 24) & 0xFF);
                bytesEVG_Prop[a + 5] = (byte)((evg.CurrentRunHour >> 16) & 0xFF);
                bytesEVG_Prop[a + 6] = (byte)((evg.CurrentRunHour >> 8) & 0xFF);
                bytesEVG_Prop[a + 7] = (byte)((evg.CurrentRunHour & 0xFF));

                if (evg.DevDescription != null)
                {
                    // DevDescription is encoded as UTF-8 and cut to 10 bytes; shorter names leave
                    // the rest of the field zero.
                    byte[] tmp = enc.GetBytes(evg.DevDescription);
                    int len = Math.Min(10, tmp.Length);
                    Array.Copy(tmp, 0, bytesEVG_Name, i * 10, len);
                }

                //2nd Loop! DALI_V2
                if (supportsTemplates && (evg.ExtendedType & 0x28) == 0x28)
                {
                    //Array erst anlegen, wenn ein DALI_V2-EVG vorhanden ist
                    if (bytesTestResult == null)
                        bytesTestResult = new byte[Dalie64Controller.MAX_ECGCOUNT * 10];
                    //Werte für Mindest-Farbtemperatur in Grad Kelvin
                    UInt16 bValue = 0;
                    // Kelvin values are converted back with 1,000,000 / K and stored
                    // little-endian, so 4000 K gives 250 = FA 00; zero or negative gives 1. The
                    // buffer is allocated only when at least one such ECG exists, so otherwise it
                    // stays null and is not sent.
                    if (evg.MinColorT > 0)
                    {
                        //Kelvin = 1.000.000 / MinColourT
                        bValue = (UInt16)Math.Round(1.0e+6 / evg.MinColorT);
                    }
                    else
                    {
                        bValue = 0x0001; // Min Value ist 1, anderer Fehler!
                    }
                    //Low(bValue)
                    bytesTestResult[i * 10 + 0] = (byte)(bValue & 0xFF);
                    bytesTestResult[i * 10 + 1] = (byte)((bValue >> 8) & 0xFF);

                    if (evg.MaxColorT > 0)
                    {
                        //Kelvin = 1.000.000 / MaxColourT
                        bValue = (UInt16)Math.Round(1.0e+6 / evg.MaxColorT);
                    }
                    else
                    {
                        bValue = 0x0001;
                    }

                    //Low(bValue)
                    bytesTestResult[i * 10 + 2] = (byte)(bValue & 0xFF);
                    bytesTestResult[i * 10 + 3] = (byte)((bValue >> 8) & 0xFF);
                }
            }
            for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
            {
                Group group = this.Groups[i];
                if (group.DevDescription != null)
                {
                    byte[] tmp = enc.GetBytes(group.DevDescription);
                    int len = Math.Min(10, tmp.Length);
                    Array.Copy(tmp, 0, bytesGRP_Name, i * 10, len);
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var b in bytesEVG_ETS) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("Write", "bytesEVG_ETS: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEVG_Prop) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("Write", "bytesEVG_Prop: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEVG_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("Write", "bytesEVG_Name: " + sb);
            sb.Length = 0;
            foreach (var b in bytesGRP_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("Write", "bytesGRP_Name: " + sb);

            //progress 10
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEDEVICE", "Write to device"));
            // Property order: sync, ETS, Prop, ECG names, then group names, each separated by a
            // 500 ms pause.
            progressIndicator.SetProgressValue(10);
            System.Windows.Forms.Application.DoEvents();
            // ECG-Sync properties
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Sync, bytesChange, Dalie64Controller.MAX_ECGCOUNT);
            System.Threading.Thread.Sleep(500);
            // ECG-ETS properties
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_ETS, bytesEVG_ETS, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(10);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Prop, bytesEVG_Prop, Dalie64Controller.MAX_ECGCOUNT);
            //progress 20
            progressIndicator.SetProgressValue(20);
            //
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITENAMES", "Write Description"));
            // Write 
            progressIndicator.SetProgressValue(30);
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Name, bytesEVG_Name, Dalie64Controller.MAX_ECGCOUNT);
            progressIndicator.SetProgressValue(35);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeGRP_Name, bytesGRP_Name, Dalie64Controller.MAX_GROUPCOUNT);
            //
            WriteScenes(connection, progressIndicator);
            // Scenes and effects are written by their own methods, which also send their own
            // device commands.
            WriteEffects(connection, progressIndicator);

            //Jetzt Templates Schreiben - Test in Array
            if (supportsTemplates)
            {
                // Colour temperature limits are sent before the templates, and only when at least
                // one ECG needed them.
                if(bytesTestResult != null)
                {
                    connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeTestResult, bytesTestResult, Dalie64Controller.MAX_ECGCOUNT);
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(500);
                }
                WriteTemplates(connection,progressIndicator);
            }
            else
            {
                // Without template support, the user is told that templates are skipped;
                // everything else has already been written by this point.
                System.Windows.Forms.MessageBox.Show(
                    Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLNOTSUPPORTED", "The connected device do not support templates. Templates download skipped."),
                    Bratazo.LocalizedText.Get("MSGBOX_TITLE_TPLNOTSUPPORTED", "Message"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            //fertig - beim nächsten mal aktualisieren und CopyData in den DirtyBaseValues
            Templates.TemplatesView.MarkForInitialize();
            // Save To Flash after all
            byte[] bytes = new byte[3] { 0x1A, 0x00, 0x00 };
            // Command 0x1A is sent last, after all other properties and commands of this write.
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, bytes, 1);
            connection.Disconnect();
            progressIndicator.ResetProgressIndicator();
            Trace.Leave("Write");
        }

        /// <summary>
        /// Packs all 16 scenes into name, assign, dim time, group value and ECG value buffers,
        /// writes them, sends command 0x19 and polls until the device reports completion. It runs
        /// standalone or from Write.
        /// </summary>
        public void WriteScenes(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            if (connection == null) return;
            Trace.Enter("WriteScenes");
            byte[] bytesScene_Name = new byte[Dalie64Controller.MAX_SCENECOUNT * 10];
            byte[] bytesScene_Assign = new byte[Dalie64Controller.MAX_SCENECOUNT * 10];
            byte[] bytesScene_DimmTime = new byte[Dalie64Controller.MAX_SCENECOUNT];
            // Sizes: 16 times 16 = 256 group values and 16 times 64 = 1024 ECG values, matching
            // the indices ReadAll decodes.
            byte[] bytesScene_GroupValue = new byte[2 * Dalie64Controller.MAX_SCENECOUNT * 8];
            byte[] bytesScene_EVGValue = new byte[8 * Dalie64Controller.MAX_SCENECOUNT * 8];
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            for (int i = 0; i < Dalie64Controller.MAX_SCENECOUNT; i++)
            {
                Scene sce = this.Scenes[i];
                bytesScene_DimmTime[i] = (byte)sce.DimmTimeSpan;
                if (!string.IsNullOrEmpty(sce.Description))
                {
                    byte[] desc = enc.GetBytes(sce.Description);
                    int len = Math.Min(10, desc.Length);
                    Array.Copy(desc, 0, bytesScene_Name, i * 10, len);
                }
                foreach (SceneItem item in sce.Items)
                {
                    // An ECG item puts its value at scene times 64 plus its index and sets its bit
                    // in the ECG mask. For example, ECG 19 in scene 2 writes value index 147 and
                    // bit 3 of byte 24, the inverse of ReadAll.
                    if (item.ItemType == typeof(ETSECG))
                    {
                        bytesScene_EVGValue[i * Dalie64Controller.MAX_ECGCOUNT + item.ItemIndex] = item.Value;
                        int etsIndex = item.ItemIndex / 8 + 2;
                        int etsBit = (item.ItemIndex % 8);
                        bytesScene_Assign[(i * 10) + etsIndex] |= (byte)(1 << etsBit);
                    }
                    else if (item.ItemType == typeof(Group))
                    {
                        // A group item puts its value at scene times 16 plus its index. It sets
                        // bit index in byte 0 for groups 0 to 7, or bit index minus 8 in byte 1
                        // for groups 8 to 15.
                        bytesScene_GroupValue[i * Dalie64Controller.MAX_GROUPCOUNT + item.ItemIndex] = item.Value;
                        if (item.ItemIndex < 8)
                            bytesScene_Assign[i * 10] |= (byte)(1 << item.ItemIndex);
                        else
                            bytesScene_Assign[i * 10 + 1] |= (byte)(1 << (item.ItemIndex - 8));
                    }
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var b in bytesScene_Name) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteScenes", "bytesScene_Name: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_Assign) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteScenes", "bytesScene_Assign: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_DimmTime) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteScenes", "bytesScene_DimmTime: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_GroupValue) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteScenes", "bytesScene_GroupValue: " + sb);
            sb.Length = 0;
            foreach (var b in bytesScene_EVGValue) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteScenes", "bytesScene_EVGValue: " + sb);

            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(10);
            connection.Connect();
            progressIndicator.SetProgressValue(20);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITESCENES", "Write Scenes"));
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_Name, bytesScene_Name, Dalie64Controller.MAX_SCENECOUNT);
            progressIndicator.SetProgressValue(30);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_Assign, bytesScene_Assign, Dalie64Controller.MAX_SCENECOUNT);
            progressIndicator.SetProgressValue(40);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_DimmTime, bytesScene_DimmTime, Dalie64Controller.MAX_SCENECOUNT);
            progressIndicator.SetProgressValue(50);
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_GroupValue, bytesScene_GroupValue, (ushort)(Dalie64Controller.MAX_SCENECOUNT * 2));
            progressIndicator.SetProgressValue(60);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeScene_EVGValue, bytesScene_EVGValue, (ushort)(Dalie64Controller.MAX_SCENECOUNT * 8));
            // bytes starts as the command itself, so the first status check passes. The loop then
            // polls every 5 s until the first status byte is 0xFF or 0x00, or until 300 s have
            // passed, showing bytes[1] in the progress text; the wait cursor stays while the using
            // block runs.
            byte[] bytes = new byte[3] { 0x19, 0x00, 0x00 };
            using (new WaitCursor())
            {
                connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, bytes, 1);
                System.Windows.Forms.Application.DoEvents();
                DateTime now = DateTime.Now;
                System.TimeSpan timeout = new TimeSpan(0, 0, 300); //300s = 5min
                int progress = 60;
                while (bytes[0] != 0xFF && bytes[0] != 0x00 && DateTime.Now.Subtract(now) < timeout)
                {
                    progressIndicator.SetProgressValue(progress);
                    progress += 5;
                    System.Threading.Thread.Sleep(5000);
                    System.Windows.Forms.Application.DoEvents();
                    bytes = connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 1);
                    System.Windows.Forms.Application.DoEvents();
                    progressIndicator.SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_PROGSCENE", "Scenes...{0}"), bytes[1].ToString()));
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            connection.Disconnect();
            progressIndicator.ResetProgressIndicator();
            Trace.Leave("WriteScenes");
        }

        /// <summary>
        /// Flattens the steps of all 16 effects into one table of up to 500 four-byte records, each
        /// tagged with its effect index. It then writes the table and the modes and sends command
        /// 0x12.
        /// </summary>
        public void WriteEffects(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            if (connection == null) return;
            Trace.Enter("WriteEffects");
            byte[] bytesEFX_Step = new byte[Dalie64Controller.MAX_EFXSTEPCOUNT * 4];
            byte[] bytesEFX_Mode = new byte[Dalie64Controller.MAX_EFXCOUNT];
            // efxStepIndex is a byte offset that advances by 4 per written step. Once it reaches
            // 2000 bytes, every further step is dropped.
            int efxStepIndex = 0;
            for (int i = 0; i < Dalie64Controller.MAX_EFXCOUNT; i++)
            {
                Effect efx = this.Efx[i];
                bytesEFX_Mode[i] = efx.Mode;
                foreach (EffectStep step in efx.Steps)
                {
                    if (efxStepIndex >= Dalie64Controller.MAX_EFXSTEPCOUNT * 4)
                        break;
                    // Steps without an item are skipped entirely and use no slot.
                    if (step.Item != null)
                    {
                        // Index
                        bytesEFX_Step[efxStepIndex] = (byte)i;
                        // Item
                        if (step.Item is EffectDelay)
                        {
                            bytesEFX_Step[efxStepIndex + 1] = 0x80;
                        }
                        else
                        {
                            // The item byte mirrors ReadAll: 0x80 for a delay, otherwise the
                            // item's Index in the low 6 bits with bit 6 set for ECGs, so ECG 5
                            // gives 0x45. The time byte is TimeSpan / 10, so 50 becomes 5, and
                            // Value is sent unchanged.
                            bytesEFX_Step[efxStepIndex + 1] = (byte)(step.Item.Index & 0x3F | (step.Item is Group ? 0x00 : 0x40));
                        }
                        // Value
                        bytesEFX_Step[efxStepIndex + 2] = step.Value;
                        // TimeSpan
                        bytesEFX_Step[efxStepIndex + 3] = (byte)((int)step.TimeSpan / 10.0f);
                        //
                        efxStepIndex += 4;
                    }
                }
            }
            if (efxStepIndex < Dalie64Controller.MAX_EFXSTEPCOUNT * 4)
            {
                // Unused records get 0xFF as their effect index so that ReadAll skips them; their
                // other three bytes stay 0.
                for (int i = efxStepIndex; i < Dalie64Controller.MAX_EFXSTEPCOUNT * 4; i += 4)
                {
                    bytesEFX_Step[i] = 0xFF;
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var b in bytesEFX_Step) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteEffects", "bytesEFX_Step: " + sb);
            sb.Length = 0;
            foreach (var b in bytesEFX_Mode) { sb.AppendFormat("{0:x2} ", b); }
            Trace.WriteLine("WriteEffects", "bytesEFX_Mode: " + sb);

            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(10);
            connection.Connect();
            progressIndicator.SetProgressValue(70);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEEFFECTS", "Write Effects"));
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Step, bytesEFX_Step, Dalie64Controller.MAX_EFXSTEPCOUNT);
            progressIndicator.SetProgressValue(90);
            System.Threading.Thread.Sleep(500);
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Mode, bytesEFX_Mode, Dalie64Controller.MAX_EFXCOUNT);
            System.Threading.Thread.Sleep(500);
            byte[] bytes = new byte[3] { 0x12, 0x00, 0x00 };
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, bytes, 1);
            System.Windows.Forms.Application.DoEvents();
            connection.Disconnect();
            //
            progressIndicator.ResetProgressIndicator();
            Trace.Leave("WriteEffects");
        }

        /// <summary>
        /// Templates ermöglichen die zeitgesteuerte Änderung der E
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="progressIndicator"></param>
        public void WriteTemplates(DeviceConnection connection, IProgressIndicator progressIndicator)
        {
            // Template write without effect modes, as called from Write.
            WriteTemplates(connection, progressIndicator, false);
        }

        /// <summary>
        /// Sendet alle Templates mit den Commands über die Leitung
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="progressIndicator"></param>
        public void WriteTemplates(DeviceConnection connection, IProgressIndicator progressIndicator, bool WithEfxMode)
        {
            //
            if (connection == null) return;
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(10);
            connection.Connect();
            Trace.Enter("WriteTemplates");
            //--
            //ATTENTION, nach aufruf von TemplatesView.WriteButton_Click muss der Dirty-Value auf Speicherung gesetzt werden!

            //prüfen, welche wirklich gesetzt sind!
            List<Templates.TplCmd> allTplCmds = new List<Templates.TplCmd>();
            // Commands of all templates are gathered into one list, and every template is marked
            // not dirty, including those without commands.
            foreach (Templates.Tpl tpl in Tpls)
            {
                if (tpl.Commands.Count > 0)
                {
                    //Wichtig => TplCommands sind sortiert nach ChannelOrTplIndex und daher können sie einfach an 
                    //das Array angehängt werden!!!
                    allTplCmds.AddRange(tpl.Commands);
                }
                //den IsDirty-Value initialisieren!
                tpl.IsDirty = false;
            }
            int cBytesWritten = 0;
            // The buffer always holds at least MAX_TPLCOMMANDS + 1 records of 10 bytes, that is
            // 3010 bytes. Records that are not filled stay zero, which ReadAll treats as the end
            // of the event list.
            int count = Math.Max(Dalie64Controller.MAX_TPLCOMMANDS, allTplCmds.Count);
            byte[] bytesTplCmds = new byte[(count + 1) * 10]; //Das Dalie-Gerät hat das so geradezu vorausschauend vorgesehen!
            //einmal dann sortieren, falls Einträge vorhanden!
            if (count > 0)
            {
                // Sortierung nach Uhrzeit und Funktion
                allTplCmds.Sort( (a,  b) => 
                {
                    // Commands are ordered by hour, then minute, then function, across all
                    // templates. List.Sort is not stable, so commands equal in all three keep no
                    // defined order.
                    if (a.CmdHour < b.CmdHour) { return -1; }
                    if (a.CmdHour > b.CmdHour) { return 1; }
                    if (a.CmdHour == b.CmdHour)
                    {
                        if (a.CmdMinute < b.CmdMinute) { return -1; }
                        if (a.CmdMinute > b.CmdMinute) { return 1; }
                        if (a.CmdMinute == b.CmdMinute)
                        {
                            if (a.CmdFunc < b.CmdFunc) { return -1; }
                            if (a.CmdFunc > b.CmdFunc) { return 1; }
                        }
                    }
                    return 0;
                });
                foreach (Templates.TplCmd tplCmd in allTplCmds)
                {
                    // Each record uses the layout ReadAll decodes: template index, function, four
                    // value bytes, fade time, packed day time, weekdays and the owning template's
                    // mode.
                    bytesTplCmds[cBytesWritten + 0] = (byte)(tplCmd.TplIndex);
                    bytesTplCmds[cBytesWritten + 1] = (byte)(tplCmd.CmdFunc);
                    Array.Copy(tplCmd.getValueBytes(), 0, bytesTplCmds, cBytesWritten + 2, 4);
                    bytesTplCmds[cBytesWritten + 6] = (byte)(tplCmd.CmdFadeTime.VFadeTime);
                    // Day time packs the hour into bits 3 and up and the minutes in tens into bits
                    // 0 to 2. For example, 07:30 gives (7 << 3) | 3 = 59, and minutes within a
                    // ten-minute step are lost.
                    bytesTplCmds[cBytesWritten + 7] = (byte)((tplCmd.CmdHour << 3) | (tplCmd.CmdMinute / 10));
                    bytesTplCmds[cBytesWritten + 8] = (byte)(tplCmd.CmdWeekdays);
                    //Hat den Vorteil, dass es ausgewertet wird.
                    bytesTplCmds[cBytesWritten + 9] = (byte)_tplList[tplCmd.TplIndex].Mode;
                    cBytesWritten += 10;
                    if (cBytesWritten >= bytesTplCmds.Length)
                        break;
                }
            }

            //Wir legen einen Leersatz rein, um die weiteren Daten nicht zu stören! - full 64 always => works
            if (count < Dalie64Controller.MAX_TPLCOMMANDS)
            {
                if (cBytesWritten <= bytesTplCmds.Length - 10)
                {
                    count += 1;
                    for (int i = 0; i < 10; i++)
                    {
                        bytesTplCmds[cBytesWritten++] = 0xFF;
                    }
                }
            }

            //
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITETEMPLATES", "Write Templates"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeColourC_Event, bytesTplCmds, (ushort)count);
            progressIndicator.SetProgressValue(70);
            System.Threading.Thread.Sleep(500);

            //Member direkt von den Templates holen, aktuell sind alle TplMembers in TPL-Objekten!
            int offset = 0;
            byte[] bytesTplMember = new byte[MAX_TEMPLATES * 10];
            // Member bytes, 10 per template in template order, come from each template's
            // getMemberBytes. _tplList exists here because the Tpls getter ran at the start of
            // this method.
            foreach (Templates.Tpl tpl in _tplList)
            {
                Array.Copy(tpl.getMemberBytes(), 0, bytesTplMember, offset, 10);
                offset += 10;
            }
            //
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITETPLMEMBERS", "Write Template Members"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeColourC_Assign, bytesTplMember, MAX_TEMPLATES);
            progressIndicator.SetProgressValue(90);
            System.Threading.Thread.Sleep(500);
            //Handling Temppates-Mode auf den Ganzte bzw. individuellen EFX schreiben!
            if (WithEfxMode)
            {
                // With WithEfxMode set, the current effect modes are written after the templates,
                // one byte per effect.
                byte[] bytesEFX_Mode = new byte[MAX_EFXCOUNT];
                for (int i = 0; i < MAX_EFXCOUNT; i++)
                {
                    Effect efx = this.Efx[i];
                    bytesEFX_Mode[i] = efx.Mode;
                }

                progressIndicator.SetProgressValue(90);
                connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeEFX_Mode, bytesEFX_Mode, MAX_EFXCOUNT);
                progressIndicator.SetProgressValue(100);
                System.Threading.Thread.Sleep(500);
            }
            //
            //done!
            connection.Disconnect();
            progressIndicator.ResetProgressIndicator();
            Trace.Leave("WriteTemplates");
        }
        /// <summary>
        /// Methode zum Senden eines Testcommands
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="progressIndicator"></param>
        /// <param name="TheCommandBytes"></param>
        public void WriteTemplateTestCommand(DeviceConnection connection, IProgressIndicator progressIndicator, byte[] TheCommandBytes)
        {
            //
            if (connection == null) return;
            // Writes the current template memberships, then sends the caller's bytes unchanged as
            // one ExtCommand record. No template commands are written here.
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_CONNECTDEVICE", "Connecting to device"));
            progressIndicator.SetProgressValue(10);
            connection.Connect();
            Trace.Enter("WriteTemplateTestCommand");
            //--
            //Test schneller Weg
            progressIndicator.SetProgressValue(20);
            int offset = 0;
            byte[] bytesTplMember = new byte[MAX_TEMPLATES * 10];
            foreach (Templates.Tpl tpl in Tpls)
            {
                Array.Copy(tpl.getMemberBytes(), 0, bytesTplMember, offset, 10);
                offset += 10;
            }
            progressIndicator.SetProgressValue(80);
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITETPLMEMBERS", "Write Template Members"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeColourC_Assign, bytesTplMember, MAX_TEMPLATES);
            progressIndicator.SetProgressValue(90);
            //schreibe direkt das Kommando auf die Leitung
            progressIndicator.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEEXTCMD", "Write Test Command"));
            connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeExtCommand, TheCommandBytes, 1);
            progressIndicator.SetProgressValue(100);
            System.Threading.Thread.Sleep(500);

            //done!
            connection.Disconnect();
            progressIndicator.ResetProgressIndicator();
            Trace.Leave("WriteTemplateTestCommand");
        }

        #region Helper Methoden
        /// <summary>
        /// Sorgt für die Zuordnung der DeviceECG-Objekte zu den Gruppen.
        /// Wird nach dem Lesen der DeviceECGs und ihrem Gruppenindex aufgerufen.
        /// </summary>
        /// <param name="ecg"></param>
        public void UpdateGroupAssignment(ETSECG ecg)
        {
            if (null == ecg) return;
            // Indices from 0 to 15 attach the ECG. Exact ETSECG instances join through
            // Group.AddECG, while objects of a derived type only get their Group property set.
            int groupIndex = ecg.GroupIndex;
            // Group indices from 0 up to, but not including, MAX_GROUPCOUNT attach the ECG.
            // Anything else, such as 16 for no group, detaches it from its current group.
            if (groupIndex >= 0 && groupIndex < MAX_GROUPCOUNT)
            {
                if (ecg.GetType() == typeof(ETSECG))
                {
                    Groups[groupIndex].AddECG(ecg);
                }
                else
                {
                    ecg.Group = this.Groups[groupIndex];
                }
            }
            else
            {
                // Any other index removes the ECG from the group it currently references, if there
                // is one.
                if (ecg.Group != null)
                {
                    ecg.Group.RemoveECG(ecg);
                }
            }
        }

        /// <summary>
        /// Ermittelt den XmlDocumentRoot als XmlDocument
        /// </summary>
        /// <returns></returns>
        public XmlDocument Serialize()
        {
            // Writes the sections in the order Initialize(XmlNode) reads them, with each item
            // producing its own element through ToXml; the Templates section is written only when
            // the template list exists and is non-empty. The XML text is also stored as UTF-16
            // bytes in ETSParameter.Data, so Initialize(ETSParameter) must have run first.
            Trace.Enter("Serialize");
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(XML_ROOTNAME);
            doc.AppendChild(root);
            // ETSECGs 
            XmlElement etsECGs = doc.CreateElement(XML_NODE_ETSECGS);
            root.AppendChild(etsECGs);
            foreach (ETSECG ecg in ECGs)
            {
                etsECGs.AppendChild(ecg.ToXml(doc));
            }
            // DeviceECGs 
            XmlElement deviceECGs = doc.CreateElement(XML_NODE_DEVICEECGS);
            root.AppendChild(deviceECGs);
            foreach (DeviceECG ecg in DeviceECGs)
            {
                deviceECGs.AppendChild(ecg.ToXml(doc));
            }
            // Groups
            XmlElement groups = doc.CreateElement(XML_NODE_GROUPS);
            root.AppendChild(groups);
            foreach (Group group in Groups)
            {
                groups.AppendChild(group.ToXml(doc));
            }
            // Effects
            XmlElement effects = doc.CreateElement(XML_NODE_EFFECTS);
            root.AppendChild(effects);
            foreach (Effect efx in Efx)
            {
                effects.AppendChild(efx.ToXml(doc));
            }
            // Scenes
            XmlElement scenes = doc.CreateElement(XML_NODE_SCENES);
            root.AppendChild(scenes);
            foreach (Scene scene in this.Scenes)
            {
                scenes.AppendChild(scene.ToXml(doc));
            }
            // Templates (TPLs)
            if (_tplList != null && _tplList.Count > 0)
            {
                XmlElement tpls = doc.CreateElement(XML_NODE_TEMPLATES);
                root.AppendChild(tpls);
                foreach (Templates.Tpl tpl in _tplList)
                {
                    tpls.AppendChild(tpl.ToXml(doc));
                }
            }
            
            // Save to ETSParameter.Data -> to persist in Knxprod!
            ETSParameter.Data = System.Text.Encoding.Unicode.GetBytes(doc.InnerXml);
            Trace.Leave("Serialize");
            return doc;
        }

        public void ClearTargetECGs()
        {
            // Discards every pending target recorded by Synchronize. It iterates the backing list,
            // so ECGs must have been accessed at least once before.
            foreach (ETSECG ecg in this._ecgs)
            {
                ecg.TargetDeviceECG = null;
            }
        }

        /// <summary>
        /// Löscht Dummy-ECGs wenn vorhanden.
        /// </summary>
        public void ClearDummies()
        {
            // Only the first device ECG of type 255 is reset, to group 255 and type -1; the loop
            // stops after it.
            foreach (DeviceECG ecg in this._deviceECGs)
            {
                if (ecg.Type == 255)
                {
                    ecg.GroupIndex = 255;
                    ecg.Type = -1;
                    break;
                }
            }
        }

        /// <summary>
        /// Entfernt alle nicht-persistenten Teile des Modells, bereitet also einen erneuten Lesevorgang vor.
        /// </summary>
        public void ClearForReload()
        {
            // Unlike Clear, this keeps the ETS parameters, IP, port and IPEnabled. After dropping
            // the lists and the firmware it calls Initialize with the stored root, so fresh ECGs
            // and groups are bound to their parameters again.
            _ecgs = null;
            _deviceECGs = null;
            _groups = null;
            _scenes = null;
            _efx = null;
            _trace = null;
            _firmware.Reset();
            _tplList = null;
            Initialize(_etsParameter);
        }
        #endregion
    }
}
