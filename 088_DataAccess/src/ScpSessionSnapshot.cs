/*
 * Pairs a label with a SessionChannelBase as a BaseCommand; Clone builds a new snapshot holding
 * the same label and the same session reference.
 */
#pragma warning disable 1591

namespace DataAccess
{
    internal sealed class ScpSessionSnapshot : BaseCommand
    {
        public SessionChannelBase Session = null;
        public string Label = "";

        public ScpSessionSnapshot(string label, SessionChannelBase session)
        {
            this.Label = label;
            this.Session = session;
        }

        public override object Clone()
        {
            return new ScpSessionSnapshot(this.Label, this.Session);
        }
    }
}
