using System;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Shows the wait cursor until it is disposed.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }
}
