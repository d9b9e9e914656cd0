namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Device types as the low four bits of an ECG's type byte hold them. An empty slot reads
    /// 0xFF, whose low nibble is NoType.
    /// </summary>
    public enum DeviceTypeEnum
    {
        EmergencyLamp = 0x01,
        ColorLed = 0x08,
        NoType = 0x0F
    }

    /// <summary>
    /// Converter types; bit 7 of the type byte marks converter type 2, the LED converter.
    /// </summary>
    public enum ConverterTypeEnum
    {
        ConverterLed = 2
    }
}
