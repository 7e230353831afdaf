/*
 * Lists the tables of a JSON source by collecting distinct repeat element paths. Exec checks the
 * data model, sets up a RowPushParser with this object as its sink and runs the request; rows
 * reaching SinkContext add their repeat element path, and any row past RowScanDepth aborts the
 * request. Afterwards one item is pushed per collected path, with "/json" used when none was
 * found.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
internal class TablesParser : DataRequestBase, MIRORELOperation, IContextReceiver {

	internal int RowScanDepth;

	internal int DataModelMode;

	internal int RowsSeen;

	public string Info() {
		return "";
	}

	public void Exec(MIRORELContext context) {
		RowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);
		string dataModel = StringUtil2.kq(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
		if (dataModel.Equals("DOCUMENT")) {
			DataModelMode = 0;
		} else if (dataModel.Equals("FLATTENEDDOCUMENTS")) {
			DataModelMode = 1;
		} else if (dataModel.Equals("RELATIONAL")) {
			DataModelMode = 2;
		} else {
			throw new MIRORELException("JSONStreamTablesParser", "Invalid DataModel specified: " + dataModel);
		}
		jsonSink = new RowPushParser(context);
		jsonSink.SetItemSink(this);
		((RowPushParser) jsonSink).SetMarkup(StringUtil2.kq(context.GetInput("tableidentificationoptions"), ""));
		jsonSink.SetParserMode(StringUtil2.kq(context.GetInput("jsonformat"), "JSON"));
		HeaderCollection vErrorDetailsColumns = new HeaderCollection();
		if (!StringUtil2.Tk(context.GetInput("resultcodexpath"))) {
			vErrorDetailsColumns.t(context.GetInput("resultcodexpath"), "resultcodexpath");
		}
		if (!StringUtil2.Tk(context.GetInput("resultsuccesscode"))) {
			vErrorDetailsColumns.t(context.GetInput("resultsuccesscode"), "resultsuccesscode");
		}
		if (!StringUtil2.Tk(context.GetInput("errormsgxpath"))) {
			vErrorDetailsColumns.t(context.GetInput("errormsgxpath"), "errormsgxpath");
		}
		jsonSink.SetKeyPrefix("");
		ExecuteRequest(context, context.GetInput("uri", 0));
		if (pendingError != null) {
			throw pendingError;
		}
		// With no repeat element found, the root "/json" is offered as the only table.
		if (RepeatElements.yC() == 0) {
			RepeatElements.Add("/json");
		}
		for (int x = 0; x < RepeatElements.yC(); x++) {
			MIRORELItem row = context.GetOutputItem();
			// Attributes from the scanned rows are cleared so each pushed item carries just its
			// repeatelement.
			row.ClearAttrs("*");
			row.SetAttr("repeatelement", RepeatElements.bf(x));
			context.PushItem();
		}
	}

	/// <summary>
	/// Any row past RowScanDepth triggers Abort and is not recorded; zero or less means no cap.
	/// </summary>
	public void SinkContext(MIRORELContext context) {
		RowsSeen++;
		if (RowScanDepth > 0 && RowsSeen > RowScanDepth) {
			Abort();
			return;
		}
		if (!RepeatElements.Contains(context.GetOutputItem().GetAttr("repeatelement"))) {
			// In DOCUMENT mode a path nested under an already recorded one is skipped, so
			// "/json/items/tags" is not added after "/json/items"; only earlier paths are checked,
			// so a child seen before its parent is kept.
			if (DataModelMode == 0) {
				if (RepeatElements.yC() == 0) {
					RepeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
				} else {
					string[] arr = RepeatElements.l(typeof(string));
					bool add = true;
					foreach (string existingPath in arr) {
						if (context.GetOutputItem().GetAttr("repeatelement").StartsWith(existingPath + "/")) {
							add = false;
							break;
						}
					}
					if (add) {
						RepeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
					}
				}
			} else {
				// Other data models record every distinct path, nested ones included.
				RepeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
			}
			// More than 100000 distinct paths aborts the request and fails with a hint to check
			// the path and DataModel settings.
			if (RepeatElements.yC() > 100000) {
				Abort();
				throw new MIRORELException("JsonTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
			}
		}
	}

	/// <summary>
	/// Distinct repeat element paths in discovery order; each becomes one pushed table item.
	/// </summary>
	internal ItemList<string> RepeatElements = new ItemList<string>();
}
}
