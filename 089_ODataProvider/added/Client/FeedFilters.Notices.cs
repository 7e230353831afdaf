// JsonFeedFilter and NextLinkTracker (both got the word partial) name IFeedFilter again over their base FeedReaderBase,
// so the reader tells them its notices; their own handlers stand under their own names, each calling FeedReaderBase's
// handler of the same notice (base.OnJsonItem, base.OnObjectBegin, base.OnArrayEnd) when it does not keep the event:
// OnJsonItem is the start (it reads "[" and "{" and pushes names), OnArrayEnd the end (it reads "]" and "}" and pops),
// OnObjectBegin the value's text; NextLinkTracker's TrackNextLink is the end (it reads the member just closed, its
// path and value, then "}" at the top level). The notices they do not handle stay FeedReaderBase's.
namespace ODataProvider {
    sealed partial class JsonFeedFilter {
        void IFeedFilter.BeginRow(string name) { this.OnJsonItem(name); }
        void IFeedFilter.AppendText(string text) { this.OnObjectBegin(text); }
        void IFeedFilter.EndRow(string name) { this.OnArrayEnd(name); }
    }

    internal partial class NextLinkTracker {
        void IFeedFilter.EndRow(string name) { this.TrackNextLink(name); }
    }
}
