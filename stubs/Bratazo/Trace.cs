// Small working replacement for the maker's shared library (namespace Bratazo.Diagnostics): a
// named trace that writes through System.Diagnostics.Trace while it is enabled.
namespace Bratazo.Diagnostics
{
    public class Trace
    {
        private readonly string _prefix;
        private readonly bool _enabled;

        public Trace(string category, string name, bool enabled)
        {
            _prefix = category + " " + name + ".";
            _enabled = enabled;
        }

        public void Enter(string method)
        {
            Write(method, "enter");
        }

        public void Enter(string method, string text)
        {
            Write(method, "enter " + text);
        }

        public void Leave(string method)
        {
            Write(method, "leave");
        }

        public void Leave(string method, string text)
        {
            Write(method, "leave " + text);
        }

        public void WriteLine(string method)
        {
            Write(method, string.Empty);
        }

        public void WriteLine(string method, object value)
        {
            Write(method, System.Convert.ToString(value));
        }

        /// <summary>
        /// Without arguments the format is written as it is, so text with braces is safe.
        /// </summary>
        public void WriteLine(string method, string format, params object[] args)
        {
            Write(method, args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        private void Write(string method, string text)
        {
            if (_enabled)
            {
                System.Diagnostics.Trace.WriteLine(_prefix + method + ": " + text);
            }
        }
    }
}
