using System;
using System.ComponentModel;
using System.Globalization;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    /// <summary>
    /// Functions of a template command, as the gateway numbers them (1..6).
    /// </summary>
    public enum TplFunc
    {
        None = 0,
        [Description("Set Value")]
        SetValue = 1,
        [Description("Set Min Value")]
        SetMinValue = 2,
        [Description("Set Max Value")]
        SetMaxValue = 3,
        [Description("Colour Temperature")]
        ColourTemp = 4,
        /// <summary>
        /// First of the colour functions, which use the colour fade times.
        /// </summary>
        FadeInRed = ColourTemp,
        [Description("Colour XY")]
        ColourXY = 5,
        [Description("Colour RGBW")]
        ColourRGBW = 6
    }

    /// <summary>
    /// Which field of a TplValue holds the value.
    /// </summary>
    public enum ValueType
    {
        None,
        ScaleValue,
        TemperaturValue,
        XY_Value,
        RGBW_Value
    }

    /// <summary>
    /// The value of a template command: a level in percent, a colour temperature in Kelvin, an
    /// XY colour (0..1 each) or RGBW levels in percent, as ValType says.
    /// </summary>
    public struct TplValue
    {
        public ValueType ValType;
        public byte ScaleVal;
        public ushort Temperatur;
        public XYValue XYVal;
        public RGBWValue RGBWVal;

        public struct XYValue
        {
            public float X;
            public float Y;
        }

        public struct RGBWValue
        {
            public byte R;
            public byte G;
            public byte B;
            public byte W;
        }

        /// <summary>
        /// The form TplCmd.InitWithXml reads: "50", "2700", "0.3127;0.329" or "10;20;30;40".
        /// </summary>
        public override string ToString()
        {
            switch (ValType)
            {
                case ValueType.ScaleValue:
                    return ScaleVal.ToString();
                case ValueType.TemperaturValue:
                    return Temperatur.ToString();
                case ValueType.XY_Value:
                    return XYVal.X.ToString(CultureInfo.InvariantCulture) + ";" + XYVal.Y.ToString(CultureInfo.InvariantCulture);
                case ValueType.RGBW_Value:
                    return string.Format("{0};{1};{2};{3}", RGBWVal.R, RGBWVal.G, RGBWVal.B, RGBWVal.W);
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// The fade time id of a command. Level and colour functions count their ids in different
    /// lists, but the gateway keeps one byte: both views share it.
    /// </summary>
    public struct TplFadeIn
    {
        private byte _id;

        public ValueFadeIn VFadeTime
        {
            get { return (ValueFadeIn)_id; }
            set { _id = (byte)value; }
        }

        public ColourFadeIn CFadeTime
        {
            get { return (ColourFadeIn)_id; }
            set { _id = (byte)value; }
        }
    }

    /// <summary>
    /// Fade times of the level functions (ids 0..20), 0.5 * sqrt(2^id) seconds.
    /// </summary>
    public enum ValueFadeIn
    {
        [Description("0 s")] VFadeIn0, [Description("0.7 s")] VFadeIn1, [Description("1 s")] VFadeIn2,
        [Description("1.4 s")] VFadeIn3, [Description("2 s")] VFadeIn4, [Description("2.8 s")] VFadeIn5,
        [Description("4 s")] VFadeIn6, [Description("5.7 s")] VFadeIn7, [Description("8 s")] VFadeIn8,
        [Description("11 s")] VFadeIn9, [Description("16 s")] VFadeIn10, [Description("23 s")] VFadeIn11,
        [Description("32 s")] VFadeIn12, [Description("45 s")] VFadeIn13, [Description("64 s")] VFadeIn14,
        [Description("91 s")] VFadeIn15, [Description("128 s")] VFadeIn16, [Description("181 s")] VFadeIn17,
        [Description("256 s")] VFadeIn18, [Description("362 s")] VFadeIn19, [Description("512 s")] VFadeIn20
    }

    /// <summary>
    /// Fade times of the colour functions (ids 0..15), 0.5 * sqrt(2^id) seconds.
    /// </summary>
    public enum ColourFadeIn
    {
        [Description("0 s")] CFadeIn0, [Description("0.7 s")] CFadeIn1, [Description("1 s")] CFadeIn2,
        [Description("1.4 s")] CFadeIn3, [Description("2 s")] CFadeIn4, [Description("2.8 s")] CFadeIn5,
        [Description("4 s")] CFadeIn6, [Description("5.7 s")] CFadeIn7, [Description("8 s")] CFadeIn8,
        [Description("11 s")] CFadeIn9, [Description("16 s")] CFadeIn10, [Description("23 s")] CFadeIn11,
        [Description("32 s")] CFadeIn12, [Description("45 s")] CFadeIn13, [Description("64 s")] CFadeIn14,
        [Description("91 s")] CFadeIn15
    }

    /// <summary>
    /// Days a command runs on, one bit each.
    /// </summary>
    [Flags]
    public enum Weekdays
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }

    /// <summary>
    /// Mode of a template; the mode combo lists them in this order.
    /// </summary>
    public enum TplMode
    {
        [Description("Disabled")]
        Disabled = 0,
        [Description("Enabled")]
        Enabled = 1,
        [Description("Controlled")]
        Controlled = 2
    }
}
