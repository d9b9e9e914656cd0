using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    /// <summary>
    /// A colour template: its timed commands, its mode, and the groups and ECGs it applies to.
    /// </summary>
    public class Tpl
    {
        private readonly int _index;
        private readonly List<TplCmd> _commands = new List<TplCmd>();
        private readonly List<ControllerItem> _members = new List<ControllerItem>();

        public Tpl(int index)
        {
            _index = index;
        }

        public int Index { get { return _index; } }

        public string Name
        {
            get { return string.Format("{0} {1}", Bratazo.LocalizedText.Get("TEMPLATE", "Template"), _index + 1); }
        }

        public List<TplCmd> Commands { get { return _commands; } }

        public TplMode Mode { get; set; }

        /// <summary>
        /// Groups and ECGs of the controller that this template applies to.
        /// </summary>
        public List<ControllerItem> Members { get { return _members; } }

        /// <summary>
        /// Changed since the last download to the device.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Reads this template's members from the device's member property: 10 bytes per
        /// template at TheIndex * 10, laid out like a scene's assignment record (byte 0 groups
        /// 0-7, byte 1 groups 8-15, bytes 2-9 ECGs 0-63, one bit each).
        /// </summary>
        public void setMembers(byte[] TheBytes, int TheIndex)
        {
            _members.Clear();
            Dalie64Controller controller = Dalie64Controller.Instance;
            for (int i = 0; i < Dalie64Controller.MAX_GROUPCOUNT; i++)
            {
                if ((TheBytes[TheIndex * 10 + i / 8] & (1 << (i % 8))) != 0) _members.Add(controller.Groups[i]);
            }
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                if ((TheBytes[TheIndex * 10 + 2 + i / 8] & (1 << (i % 8))) != 0) _members.Add(controller.ECGs[i]);
            }
        }

        /// <summary>
        /// The 10 member bytes of this template, in the layout setMembers reads.
        /// </summary>
        public byte[] getMemberBytes()
        {
            byte[] bytes = new byte[10];
            foreach (ControllerItem member in _members)
            {
                int bit = member is Group ? member.Index : Dalie64Controller.MAX_GROUPCOUNT + member.Index;
                bytes[bit / 8] |= (byte)(1 << (bit % 8));
            }
            return bytes;
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(GetType().Name);
            element.SetAttribute(ControllerItem.XML_ATT_INDEX, _index.ToString());
            element.SetAttribute("mode", Mode.ToString());
            element.SetAttribute("members", Convert.ToBase64String(getMemberBytes()));
            foreach (TplCmd cmd in _commands)
            {
                element.AppendChild(cmd.ToXml(doc));
            }
            return element;
        }

        /// <summary>
        /// The saved commands replace the current ones. Each command is made with the function
        /// of its "func" attribute before it reads the rest; one with an unknown function is
        /// skipped.
        /// </summary>
        public void InitWithXml(XmlElement element)
        {
            TplMode mode;
            if (Enum.TryParse(element.GetAttribute("mode"), out mode)) Mode = mode;
            string members = element.GetAttribute("members");
            if (!string.IsNullOrEmpty(members)) setMembers(Convert.FromBase64String(members), 0);
            _commands.Clear();
            foreach (XmlElement child in element.GetElementsByTagName(typeof(TplCmd).Name))
            {
                TplFunc func = ParseFunc(child.GetAttribute("func"));
                if (func != TplFunc.None)
                {
                    TplCmd cmd = new TplCmd(_index, func);
                    cmd.InitWithXml(child);
                    _commands.Add(cmd);
                }
            }
        }

        /// <summary>
        /// One line per command, in the columns TplCmd.InitWithCsv reads: number, function
        /// number, four value columns, fade time id, hour, minute and weekdays.
        /// </summary>
        public void ToCsv(TextWriter writer)
        {
            int number = 1;
            foreach (TplCmd cmd in _commands)
            {
                string[] value = cmd.CmdValue.ToString().Split(';');
                Array.Resize(ref value, 4);
                byte fadeTime = cmd.CmdFunc < TplFunc.ColourTemp ? (byte)cmd.CmdFadeTime.VFadeTime : (byte)cmd.CmdFadeTime.CFadeTime;
                writer.WriteLine(string.Join(";", new string[] {
                    (number++).ToString(), ((int)cmd.CmdFunc).ToString(), value[0], value[1], value[2], value[3],
                    fadeTime.ToString(), cmd.CmdHour.ToString("00"), cmd.CmdMinute.ToString("00"), cmd.getWeekdaysString() }));
            }
        }

        /// <summary>
        /// Appends the command of one CSV line, with or without quotes around its columns.
        /// Returns null, and adds nothing, for a line it cannot read.
        /// </summary>
        public TplCmd AddCsvCommand(string TheLine)
        {
            string[] columns = TheLine.Split(';');
            if (columns.Length < 10) return null;
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = columns[i].Trim().Trim('"');
            }
            TplFunc func = ParseFunc(columns[1]);
            if (func == TplFunc.None) return null;
            TplCmd cmd = new TplCmd(_index, func);
            try
            {
                cmd.InitWithCsv(columns);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                // Weekdays that are not binary digits.
                return null;
            }
            _commands.Add(cmd);
            return cmd;
        }

        /// <summary>
        /// A function by name or number; None for anything else.
        /// </summary>
        private static TplFunc ParseFunc(string text)
        {
            TplFunc func;
            if (Enum.TryParse(text, true, out func) && func >= TplFunc.SetValue && func <= TplFunc.ColourRGBW)
            {
                return func;
            }
            return TplFunc.None;
        }
    }
}
