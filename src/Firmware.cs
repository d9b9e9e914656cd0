namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// The gateway's firmware version (major, minor) as its firmware property gives it.
    /// Templates came with major version 2.
    /// </summary>
    public struct Firmware
    {
        private bool _isValid;
        private byte _major;

        public bool IsValid { get { return _isValid; } }

        public bool HasTemplates { get { return _isValid && _major >= 2; } }

        public void buildFromArray(byte[] bytes)
        {
            _isValid = bytes != null && bytes.Length >= 2;
            _major = _isValid ? bytes[0] : (byte)0;
        }

        public void Reset()
        {
            _isValid = false;
            _major = 0;
        }
    }
}
