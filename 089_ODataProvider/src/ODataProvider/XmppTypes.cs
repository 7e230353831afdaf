// XmppAgent's small value types, like their readable twins in
// 088: XmppAddress is 088's Jid (src/Jid.cs), RosterItem 088's PresenceStatus (FileTransfer.cs), IqQueryEntry 088's KeyValue.
namespace ODataProvider {
    // 088's Jid: an XMPP address split into node (N), domain (r) and resource (I), with its bare (J) and full (T) forms
    internal sealed class XmppAddress {
        internal string J = "";
        internal string T = "";
        internal string N = "";
        internal string r = "";
        internal string I = "";

        internal XmppAddress(string jid) { S(jid, "", ""); }

        internal XmppAddress(string jid, string defaultDomain) { S(jid, defaultDomain, ""); }

        internal XmppAddress(string jid, string defaultDomain, string defaultResource) { S(jid, defaultDomain, defaultResource); }

        // 088's Jid.Reset
        public void W() { J = T = N = r = I = ""; }

        // 088's Jid.Parse: the first slash splits off the resource, the at sign before it the node
        public void S(string jid, string defaultDomain, string defaultResource) {
            W();
            int index = jid.IndexOf('/');
            if (index >= 0) {
                I = jid.Substring(index + 1);
                N = jid.Substring(0, index);
            }
            else {
                I = defaultResource;
                N = jid;
            }
            index = N.IndexOf('@');
            if (index >= 0) {
                r = N.Substring(index + 1);
                N = N.Substring(0, index);
            }
            else {
                r = defaultDomain;
            }
            J = N.Length == 0 ? r : r.Length == 0 ? N : N + "@" + r;
            T = I.Length == 0 ? J : J + "/" + I;
        }

        // 088's Jid.Equals: the same bare address, ignoring case
        public override bool Equals(object other) {
            if (other is XmppAddress address) {
                return StringHelper.SQ(J, address.J);
            }
            return other is string text && StringHelper.SQ(J, text);
        }

        public override int GetHashCode() { return J.ToLowerInvariant().GetHashCode(); }
    }

    // 088's PresenceStatus: a roster entry: its address (I), name (dpm), pending request (S, "ask"), nickname (w), subscription
    // (dpn: the index of none, to, from, both, remove) and groups (R, comma-separated)
    internal sealed class RosterItem {
        internal XmppAddress I;
        internal string dpm = "";
        internal string S = "";
        internal string w = "";
        internal int dpn;
        internal string R = "";
        internal XmppAgent listener;

        public RosterItem(XmppAgent agent) { listener = agent; }

        // 088's PresenceStatus.Equals: the same address
        public override bool Equals(object other) {
            if (other is RosterItem item) {
                return I != null && I.Equals(item.I);
            }
            return other is XmppAddress && I != null && I.Equals(other);
        }

        public override int GetHashCode() { return I == null ? 0 : I.GetHashCode(); }
    }

    // 088's KeyValue: a field of a registration form (in-band registration's query), its name and value
    internal sealed class IqQueryEntry {
        internal string Name;
        internal string Value;

        public IqQueryEntry(string name, string value) {
            Name = name;
            Value = value;
        }
    }
}
