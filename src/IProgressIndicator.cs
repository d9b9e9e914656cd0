namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Shows the progress of a transfer with the device.
    /// </summary>
    public interface IProgressIndicator
    {
        void SetProgressText(string text);
        void SetProgressValue(int value);
        void ResetProgressIndicator();
    }
}
