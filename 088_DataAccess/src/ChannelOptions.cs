/*
 * Holds mutable channel settings with defaults: zero remote window, no input source, not
 * interactive, enabled, and empty label, name, tag and description.
 */
namespace DataAccess
{
    /// <summary>
    /// Class to contain session impl properties
    /// </summary>
    internal sealed class ChannelOptions
    {
        public long RemoteWindow = 0;

        public DataStream InputSource = null;

        public bool IsInteractive = false;
        public bool IsEnabled = true;

        public string Label = "";
        public string Name = "";

        public string Tag = "";

        public string Description = "";

        public ChannelOptions()
        {
        }
    }
}
