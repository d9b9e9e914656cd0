using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    public static class EnumHelper
    {
        /// <summary>
        /// The Description attribute of the value's member, or its name. Of several names for one
        /// value, the one that carries a description wins.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null && field.GetValue(null).Equals(value))
                {
                    return attribute.Description;
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// Value and description of every member, in Enum.GetValues order, for a data-bound list.
        /// </summary>
        public static List<KeyValuePair<Enum, string>> ToList(Type enumType)
        {
            List<KeyValuePair<Enum, string>> list = new List<KeyValuePair<Enum, string>>();
            foreach (Enum value in Enum.GetValues(enumType))
            {
                list.Add(new KeyValuePair<Enum, string>(value, GetDescription(value)));
            }
            return list;
        }

        /// <summary>
        /// The colour functions an ECG with these colour types supports.
        /// </summary>
        public static List<KeyValuePair<TplFunc, string>> ToColorFuncList(ECG.ColorTypeFlags flags)
        {
            List<KeyValuePair<TplFunc, string>> list = new List<KeyValuePair<TplFunc, string>>();
            if ((flags & ECG.ColorTypeFlags.TC) != 0) list.Add(ColorFunc(TplFunc.ColourTemp));
            if ((flags & ECG.ColorTypeFlags.XY) != 0) list.Add(ColorFunc(TplFunc.ColourXY));
            if ((flags & ECG.ColorTypeFlags.RGBW) != 0) list.Add(ColorFunc(TplFunc.ColourRGBW));
            return list;
        }

        private static KeyValuePair<TplFunc, string> ColorFunc(TplFunc func)
        {
            string description = GetDescription(func);
            return new KeyValuePair<TplFunc, string>(func, Bratazo.LocalizedText.Get("FUNC_" + description.ToUpper().Replace(' ', '_'), description));
        }
    }

    /// <summary>
    /// Maps fade times to and from their position in the fade time lists.
    /// </summary>
    public static class Utils
    {
        public static int VEnum2Index(ValueFadeIn value)
        {
            return Array.IndexOf(Enum.GetValues(typeof(ValueFadeIn)), value);
        }

        public static ValueFadeIn Index2VEnum(int index)
        {
            return (ValueFadeIn)Enum.GetValues(typeof(ValueFadeIn)).GetValue(index);
        }

        public static int CEnum2Index(ColourFadeIn value)
        {
            return Array.IndexOf(Enum.GetValues(typeof(ColourFadeIn)), value);
        }

        public static ColourFadeIn Index2CEnum(int index)
        {
            return (ColourFadeIn)Enum.GetValues(typeof(ColourFadeIn)).GetValue(index);
        }
    }
}
