/*
 * Reads mapped values through the reader for the "handle" input. Each map:* entry pairs an output
 * column with a node path, read under every base node found for the repeatelement inputs, or under
 * the root when there are none. In ITEM mode each base node yields one pushed item; in any other
 * mode all values go into one item, indexed by repetition.
 */
using System;
using MelmeTro;
using EvdeFen;
using EvdeFen.Sql;

namespace OAuthClient
{
internal class DomGetOperation2 : MIRORELOperation {

	public string Info() {
		return "";
	}

	public void Exec(MIRORELContext context) {
		FormattedFileParser root = Dev.GetReader(context, context.GetInput("handle"));
		HeaderCollection map = StringUtil2.Ek(context.GetInputItem(), "map:*");
		if (map.c() == 0) {
			throw new MIRORELException("DOMGet", "At least one entry for map:* required by DOMGet operation");
		}
		ItemQueue<JsonElement> repeatings = new ItemQueue<JsonElement>();
		if (context.GetInputCount("repeatelement") > 0) {
			for (int r = 0; r < context.GetInputCount("repeatelement"); r++) {
				string repeatElement = StringUtil2.kq(context.GetInput("repeatelement", r), "");
				if (StringUtil2.Tk(repeatElement)) {
					// An empty repeatelement adds a root entry with an empty base path, so the map
					// paths are read as given.
					repeatings.Add(new JsonElement("", ""));
				}else{
					repeatings.M(Dev.ReadNodes(root, repeatElement));
				}
			}
		} else {
			repeatings.Add(new JsonElement("", ""));
		}
		bool itemMode = StringUtil2.kC(StringUtil2.kq(context.GetInput("repeatmode"), "ITEM"), "ITEM");
		for (int reps = 0; reps < repeatings.H(); reps++) {
			string basePath = repeatings.P(reps).GetValue();
			// A non-empty base path gets a trailing "/" so map paths join under it: "/json/items"
			// with "id" reads "/json/items/id".
			if (!StringUtil2.Tk(basePath) && !basePath.EndsWith("/")) {
				basePath += "/";
			}
			AttributeEnumerator key = map.E();
			while (key.nwb()) {
				string colName = (string) key.nwm();
				string jsonNodeName = (string) map.k(colName);
				string val = Dev.ReadValue(root, basePath + jsonNodeName);
				if (itemMode) {
					if (val != null) {
						context.SetOutput(colName, val);
					}
				} else {
					// A null value becomes "" here so every repetition index is filled, whereas
					// ITEM mode leaves it unset.
					context.SetOutput(colName, val == null ? "": val, reps);
				}
			}
			if (itemMode) {
				context.PushItem();
			}
		}
		if (!itemMode) {
			context.PushItem();
		}
	}
}
}
