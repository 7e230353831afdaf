/*
 * Plain data holder for one channel: a position, a byte sink, open and enabled flags, and text
 * fields that start as empty strings.
 */
namespace ODataProvider
{
    internal sealed class ChannelInfo
    {
        public long Offset;

        public ByteSink Stream;

        public bool IsOpen;

        public bool IsEnabled = true;

        public string Name = "";

        public string Path = "";

        public string Description = "";

        public string Label = "";
    }
}
