/*
 * While capturing, the filter records the object keys that lead to the first array, and
 * GetPotentialXpath returns them as a path. Otherwise it passes tokens to the base reader.
 */
namespace ODataProvider {
sealed partial class JsonFeedFilter : FeedReaderBase, IFeedFilter {
bool capturing;
bool inArray;
PathBuilder path = new PathBuilder(new SubstringPool(2, 1));
public JsonFeedFilter(IStreamContext context) : base(context) {
}
public void SetCapturing(bool value) {
capturing = value;
}
public string GetPotentialXpath() {
// Returns null instead of an empty path.
if (StringUtil.IsNullOrEmpty(path.ToString())) {
return null;
}
return path.ToString();
}
public void OnJsonItem(string token) {
if (capturing) {
// Keys seen before the first "[" are pushed; after it, path building stops.
if (!inArray) {
if (token.Equals("[")) {
inArray = true;
return;
}
if (!token.Equals("{")) {
path.Push(token);
}
}
return;
}
base.OnJsonItem(token);
}
public void OnObjectBegin(string token) {
if (capturing) {
return;
}
base.OnObjectBegin(token);
}
public void OnArrayEnd(string token) {
if (capturing) {
if (!inArray && !token.Equals("]") && !token.Equals("}")) {
path.Pop();
}
return;
}
base.OnArrayEnd(token);
}
}
}
