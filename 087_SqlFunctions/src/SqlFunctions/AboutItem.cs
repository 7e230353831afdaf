/*
 * Serves a read-only "_about" item whose values come from the node id, the request options (serial
 * number, app root, app bin) and the environment name. SelectAttributes returns a fresh instance
 * bound to the same context with the given Filter. MatchKeys hands back the same seven-name list
 * whatever pattern is passed, and writes are dropped without effect.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class AboutItem : SettingsBase {
	private RequestContext context;
	public String Filter = "*";
	internal ObjectList keys = new ObjectList();

	public AboutItem(RequestContext a) {
		this.ItemName = "_about";
		this.context = a;
		this.keys.Add("nodeid");
		this.keys.Add("ec2nodeid");
		this.keys.Add("ec2instanceid");
		this.keys.Add("sno");
		this.keys.Add("approot");
		this.keys.Add("appbin");
		this.keys.Add("env");
	}

	public override AttributeItem SelectAttributes(string a, bool d) {
		return new AboutItem(this.context) {
			Filter = a
		};
	}

	/// <summary>
	/// Names are matched case-insensitively. A known name whose source is null yields "". Any other
	/// name returns null, including ec2nodeid and ec2instanceid, and SettingsBase.CountValuesIn
	/// reads that null as zero values.
	/// </summary>
	public override string GetFirstValue(string a, bool d) {
		if (StringHelper.EqualsIgnoreCase(a, "nodeid")) {
			if (NodeInfo.GetNodeId() != null) {
				return NodeInfo.GetNodeId();
			}
			return "";
		} else {
			if (StringHelper.EqualsIgnoreCase(a, "sno")) {
				if (this.context.options.SerialNumber != null) {
					return this.context.options.SerialNumber;
				}
				return "";
			} else {
				if (StringHelper.EqualsIgnoreCase(a, "approot")) {
					if (this.context.options.AppRoot != null) {
						return this.context.options.AppRoot;
					}
					return "";
				} else {
					if (StringHelper.EqualsIgnoreCase(a, "appbin")) {
						if (this.context.options.AppBin != null) {
							return this.context.options.AppBin;
						}
						return "";
					} else {
						if (StringHelper.EqualsIgnoreCase(a, "env")) {
							if (AppConstants.EnvironmentName != null) {
								return AppConstants.EnvironmentName;
							}
							return "";
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Neither the pattern nor Filter narrows the result. The item's own keys list is returned
	/// rather than a copy, so a caller that edits it changes what later calls return.
	/// </summary>
	public override ObjectList MatchKeys(string a, bool d) {
		if (a == null) {
			a = "*";
		}
		return this.keys;
	}

	/// <summary>
	/// Writes are accepted and discarded without error, so SettingsBase.TrySetAttribute reports
	/// true for any name.
	/// </summary>
	public override void AddAttribute(string a, string d) {
	}
}
}
