/*
 * Serves a "_log" item with info, error and warning attributes. Setting one stores the text and
 * writes it to the ErrorLogger under the application name; reading returns the last stored text.
 * The logger is taken from the context cache on the first write and kept afterwards.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class ConnectionItem : SettingsBase {
	public static String LogItemName = "_log";

	internal ErrorLogger logger;
	internal RequestContext context;
	internal String info = "";
	internal String error = "";
	internal String warning = "";

	public ConnectionItem(RequestContext a) {
		this.ItemName = ConnectionItem.LogItemName;
		this.context = a;
	}

	/// <summary>
	/// The filter is ignored and this same instance is returned, so selections share the stored
	/// texts.
	/// </summary>
	public override AttributeItem SelectAttributes(string a, bool d) {
		return this;
	}

	/// <summary>
	/// Names are compared after ToLower, so case does not matter. Unknown names yield null, and a
	/// null name throws.
	/// </summary>
	public override string GetFirstValue(string a, bool d) {
		if (a.ToLower().Equals("info")) {
			return this.info;
		}
		if (a.ToLower().Equals("error")) {
			return this.error;
		}
		if (a.ToLower().Equals("warning")) {
			return this.warning;
		}
		return null;
	}

	/// <summary>
	/// When no logger is available nothing is stored either, so later reads keep the old text.
	/// Unknown names are ignored without error.
	/// </summary>
	public override void AddAttribute(string a, string d) {
		if (this.logger == null) {
			this.logger = this.context.contextCache;
		}
		if (this.logger != null) {
			if (a.ToLower().Equals("info")) {
				this.info = d;
				this.logger.WriteLog(this.context.options.AppName, "info", d);
				return;
			}
			if (a.ToLower().Equals("error")) {
				this.error = d;
				this.logger.WriteLog(this.context.options.AppName, "error", d);
				return;
			}
			if (a.ToLower().Equals("warning")) {
				this.warning = d;
				this.logger.WriteLog(this.context.options.AppName, "warning", d);
			}
		}
	}

	public override ObjectList MatchKeys(string a, bool d) {
		return new ObjectList {
			"error",
			"info",
			"warning"
		};
	}
}
}
