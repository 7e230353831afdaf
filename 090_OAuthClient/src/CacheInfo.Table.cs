using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The info block of a table's script (a .rsd file) as the data access chain reads it, like 089's OperationDescriptor
	/// in summary mode: the operation's name (f), title (jqx), description (jra), properties (jrc) and its attributes of
	/// the "other" prefix (jri, by local name); its description items (Describe): a summary item (info:type "summary",
	/// its name, title, description, methods and other:* attributes), then one item per data attribute (attr: "data"),
	/// per input ("input") and per output ("output") with their name, data type, size, precision, scale, key, read-only,
	/// nullable, description and other:* attributes.
	/// </summary>
	internal sealed partial class CacheInfo
	{
		public string f = "";
		public string jqx = "";
		public string jra = "";
		public string jrc = "";
		public HeaderCollection jri = new HeaderCollection();
		private ElementNode infoNode;

		private void ReadTable(ElementNode info)
		{
			this.infoNode = info;
			this.f = this.name ?? "";
			foreach (ScriptAttribute attribute in info.jpm)
			{
				string key = attribute.GetLocalName().ToLower();
				if ((attribute.GetPrefix() ?? "").ToLower() == "other")
				{
					this.jri.t(key, attribute.GetValue());
				}
				else if (key.StartsWith("prop"))
				{
					this.jrc = attribute.GetValue();
				}
			}
			this.jqx = this.Title;
			this.jra = this.Description;
		}

		/// <summary>The description items of the info block (summary, then data, input and output attributes).</summary>
		public ItemList<MIRORELItem> Describe()
		{
			ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();
			MIRORELItem summary = ItemFactory.CreateEmptyItem();
			summary.SetAttr("info:type", "summary");
			summary.SetAttr("info:name", string.IsNullOrEmpty(this.Title) ? this.name : this.Title);
			summary.SetAttr("info:title", this.Title);
			summary.SetAttr("info:description", this.Description);
			summary.SetAttr("info:methods", this.jrb);
			summary.SetAttr("info:properties", this.jrc);
			foreach (System.Collections.DictionaryEntry other in this.jri)
			{
				summary.SetAttr("other:" + other.Key, (string)other.Value);
			}
			items.Add(summary);
			if (this.infoNode == null)
			{
				return items;
			}
			foreach (string kind in new[] { "attr", "input", "output" })
			{
				foreach (ElementNode child in this.infoNode.E())
				{
					if (child.c().ToLower() == kind)
					{
						items.Add(DescribeAttribute(child, kind == "attr" ? "data" : kind));
					}
				}
			}
			return items;
		}

		private static MIRORELItem DescribeAttribute(ElementNode element, string type)
		{
			MIRORELItem item = ItemFactory.CreateEmptyItem();
			item.SetAttr("info:type", type);
			bool nullableSet = false;
			bool key = false;
			foreach (ScriptAttribute attribute in element.jpm)
			{
				string name = attribute.GetLocalName().ToLower();
				string value = attribute.GetValue();
				if ((attribute.GetPrefix() ?? "").ToLower() == "other")
				{
					item.SetAttr("other:" + name, value);
				}
				else if (name.StartsWith("desc"))
				{
					item.SetAttr("info:description", value);
				}
				else if (name.StartsWith("nam"))
				{
					item.SetAttr("info:name", value);
				}
				else if (name.StartsWith("req"))
				{
					item.SetAttr("info:required", value.ToLower());
				}
				else if (name.StartsWith("def"))
				{
					item.SetAttr("info:default", value);
				}
				else if (name.StartsWith("type"))
				{
					item.SetAttr("info:datatype", value);
				}
				else if (name.StartsWith("key"))
				{
					key = value.ToLower().Equals("true");
					item.SetAttr("info:iskey", key ? "true" : "false");
				}
				else if (name.StartsWith("readonly"))
				{
					item.SetAttr("info:isreadonly", value.ToLower());
				}
				else if (name.StartsWith("normalized"))
				{
					item.SetAttr("info:normalized", value.ToLower());
				}
				else if (name.StartsWith("isnullable"))
				{
					item.SetAttr("info:isnullable", value.ToLower());
					nullableSet = true;
				}
				else if (name.StartsWith("prop"))
				{
					item.SetAttr("info:properties", value);
				}
				else if (name == "columnsize" || name == "precision")
				{
					item.SetAttr("info:" + name, value);
				}
				else if (name == "decimaldigits" || name == "numericscale" || name == "scale")
				{
					item.SetAttr("info:scale", value);
				}
				else if (name.StartsWith("other"))
				{
					item.SetAttr("info:other", value);
				}
				else if (name.StartsWith("alias"))
				{
					item.SetAttr("info:alias", value);
				}
				else if (name.StartsWith("reference"))
				{
					item.SetAttr("info:references", value);
				}
			}
			if (!nullableSet && type == "data")
			{
				item.SetAttr("info:isnullable", key ? "false" : "true");
			}
			return item;
		}
	}
}
