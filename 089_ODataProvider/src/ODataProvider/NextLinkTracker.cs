/*
 * Collects next-page links from a JSON feed and attaches them to the last record as a
 * "meta:nextpage" column.
 */
namespace ODataProvider {
internal partial class NextLinkTracker : FeedReaderBase, IFeedFilter {
public string nextPageUrl;
public int itemCount;
bool finished;
SqlStringBuilder nestedLinks = new SqlStringBuilder();
bool linkRequired = true;
public NextLinkTracker(IStreamContext context) : base(context) {
}
public void FlushNextLink() {
// When links are required, an empty URL still counts; otherwise it must be non-empty.
bool hasLink = linkRequired ? nextPageUrl != null : ! StringUtil.IsNullOrEmpty(nextPageUrl);
// Because | binds tighter than &&, this tests (nested links or a page link) and at least one
// record.
if (nestedLinks.Length() > 0 | hasLink && records.Count() > 0) {
// Nested "rabbithole=a" plus page link "n" gives "rabbithole=a|n".
nestedLinks.Append(nestedLinks.Length() > 0 & hasLink ? "|" + nextPageUrl : hasLink ? nextPageUrl : "");
for (int i = ((ObjectList) records.Last()).Count(); i < columns.Count(); i++) {
((ObjectList) records.Last()).Add(null);
}
columns.Set("meta:nextpage", columns.Count());
((ObjectList) records.Last()).Add(nestedLinks.ToString());
}
// The count is taken before ResetState clears the records.
itemCount = records.Count();
this.ResetState();
nestedLinks = new SqlStringBuilder();
}
public void TrackNextLink(string token) {
if (token.Equals("__next") || token.Equals("odata.nextLink") || token.Equals("@odata.nextLink") || token.Equals("NextPageLink")) {
string currentPathText = currentPath.ToString();
// Only these top-level paths set the page URL; the same key elsewhere is added as a nested link.
if (currentPathText.Equals("/json/d/__next") || currentPathText.Equals("/json/odata.nextLink") || currentPathText.Equals("/json/@odata.nextLink") || currentPathText.Equals("/json/NextPageLink")) {
nextPageUrl = currentValue.ToString();
} else {
nestedLinks.Append(nestedLinks.Length() > 0 ? "|" : "rabbithole=").Append(currentValue.ToString());
}
}
if (atTopLevel && "}".Equals(token)) {
finished = true;
}
base.OnArrayEnd(token);
}
public bool IsFinished() {
return finished;
}
public void SetLinkRequired(bool value) {
linkRequired = value;
}
}
}
