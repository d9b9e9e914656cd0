using System;
using System.Collections.Generic;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Dimming and step times, as the gateway counts them. Scene dimming times are the device's
    /// byte as it is; effect step times are ten times the device's byte.
    /// </summary>
    public enum TimeSpanEnum
    {
    }

    /// <summary>
    /// A light effect: a mode byte and the steps it runs through.
    /// </summary>
    public class Effect : ControllerItem
    {
        private readonly List<EffectStep> _steps = new List<EffectStep>();

        public Effect(int index) : base(index)
        {
        }

        public byte Mode { get; set; }

        public List<EffectStep> Steps { get { return _steps; } }

        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = base.ToXml(doc);
            element.SetAttribute("mode", Mode.ToString());
            foreach (EffectStep step in _steps)
            {
                element.AppendChild(step.ToXml(doc));
            }
            return element;
        }

        /// <summary>
        /// The saved steps replace the current ones; their Item is resolved later by
        /// Dalie64Controller.Initialize.
        /// </summary>
        public override void InitWithXml(XmlElement element)
        {
            base.InitWithXml(element);
            byte mode;
            if (byte.TryParse(element.GetAttribute("mode"), out mode)) Mode = mode;
            _steps.Clear();
            foreach (XmlElement child in element.GetElementsByTagName(typeof(EffectStep).Name))
            {
                EffectStep step = new EffectStep();
                step.InitWithXml(child);
                _steps.Add(step);
            }
        }
    }

    /// <summary>
    /// One step of an effect: a group, an ECG or a delay, its level and its time.
    /// </summary>
    public class EffectStep : ControllerItemReference
    {
        /// <summary>
        /// Level in percent (0..100).
        /// </summary>
        public byte ValuePercent { get; set; }

        /// <summary>
        /// Level as the device counts it (0..255).
        /// </summary>
        public byte Value
        {
            get { return (byte)Math.Round(ValuePercent * 255.0f / 100.0f); }
        }

        public TimeSpanEnum TimeSpan { get; set; }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(GetType().Name);
            ItemToXml(element);
            element.SetAttribute("value", ValuePercent.ToString());
            element.SetAttribute("time", ((int)TimeSpan).ToString());
            return element;
        }

        public void InitWithXml(XmlElement element)
        {
            ItemFromXml(element);
            byte value;
            byte.TryParse(element.GetAttribute("value"), out value);
            ValuePercent = value;
            int time;
            int.TryParse(element.GetAttribute("time"), out time);
            TimeSpan = (TimeSpanEnum)time;
        }
    }

    /// <summary>
    /// A pause between effect steps. Delays are not shared: each step holds its own.
    /// </summary>
    public class EffectDelay : ControllerItem
    {
        public EffectDelay() : base(0)
        {
        }
    }
}
