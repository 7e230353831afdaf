/*
 * Holds request settings read from an input item, extending HttpRequestSettings with request type,
 * post data, base URL, the transform-sink flag, the response dialect and the path and name
 * mappings used by handlers. RequestBase stores it in the context as "OpSettings" and calls
 * LoadFromItem on it, and CsvOperationBase2.LoadSettings reads its lists and maps. LoadFromItem
 * fills each field only while it is still empty, so on a reused builder the first value loaded
 * wins.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	class WebRequestBuilder : HttpRequestSettings
	{

		/// <summary>
		/// Once true, LoadFromItem never sets it back to false.
		/// </summary>
		private bool useTransformSink;
		private string requestType = "";
		private string baseUrl = "";
		private string postData = "";
		private VariableDictionary<string, string> elementNames = new VariableDictionary<string, string>();
		private VariableDictionary<string, string> aggregateNames = new VariableDictionary<string, string>();
		private VariableDictionary<string, string> delimitedNames = new VariableDictionary<string, string>();
		private ItemList<string> subRepeatElements = new ItemList<string>();
		private ItemList<string> repeatElementXPaths = new ItemList<string>();

		/// <summary>
		/// Stays Raw until SetDialect; with Raw, CsvOperationBase2.Create returns a
		/// StreamTransportBase.
		/// </summary>
		protected internal DialectType dialect = DialectType.Raw;
		private string extraSetting = "";
		private VariableDictionary<string, string> extraMap = new VariableDictionary<string, string>();

		public WebRequestBuilder()
		{
		}

		public string GetRequestType()
		{
			return this.requestType;
		}

		public VariableDictionary<string, string> GetElementNames()
		{
			return this.elementNames;
		}

		public VariableDictionary<string, string> GetAggregateNames()
		{
			return this.aggregateNames;
		}

		public VariableDictionary<string, string> GetDelimitedNames()
		{
			return this.delimitedNames;
		}


		/// <summary>
		/// Returns the sub-repeat element list; LoadSettings copies it into subRepeatPaths.
		/// </summary>
		public ItemList<string> GetAuthScheme()
		{
			return this.subRepeatElements;
		}

		public ItemList<string> GetRepeatElementXPaths()
		{
			return this.repeatElementXPaths;
		}

		/// <summary>
		/// Returns the post data, which RunInner passes on as the request body.
		/// </summary>
		public string GetCookies()
		{
			return this.postData;
		}

		public bool GetInternalConfig()
		{
			return this.useTransformSink;
		}

		public DialectType GetDialect()
		{
			return this.dialect;
		}

		public void SetDialect(DialectType p)
		{
			this.dialect = p;
		}

		public void LoadFromItem(MelmeTro.MIRORELItem p)
		{
			// Each scalar is taken from the item only when StringUtil2.Tk is true for the current
			// value and false for the attribute.
			if (StringUtil2.Tk(this.requestType) && !StringUtil2.Tk(p.GetAttr("requesttype")))
				this.requestType = p.GetAttr("requesttype");

			if (StringUtil2.Tk(this.postData) && !StringUtil2.Tk(p.GetAttr("postdata")))
				this.postData = p.GetAttr("postdata");

			if (StringUtil2.Tk(this.baseUrl) && !StringUtil2.Tk(p.GetAttr("baseurl")))
				this.baseUrl = p.GetAttr("baseurl");

			if (StringUtil2.Tk(this.Url) && !StringUtil2.Tk(p.GetAttr("url")))
				this.Url = p.GetAttr("url");
				
			if (!this.useTransformSink && !StringUtil2.Tk(p.GetAttr("usetransformsink")))
				this.useTransformSink = StringUtil2.kd(p.GetAttr("usetransformsink"), false);

			// Lists and maps are filled only when empty, from index 0 up to the count of one
			// attribute. Elements are bounded by elementname, aggregates by aggregatepath and
			// delimited names by delimitedpath.
			if (this.repeatElementXPaths.yC() == 0)
			{
				for (int i = 0; i < p.GetAttrCount("repeatelementxpath"); i++)
				{
					this.repeatElementXPaths.Add(p.GetAttr("repeatelementxpath", i));
				}
			}

			if (this.subRepeatElements.yC() == 0)
			{
				for (int j = 0; j < p.GetAttrCount("subrepeatelement"); j++)
				{
					this.subRepeatElements.Add(p.GetAttr("subrepeatelement", j));
				}
			}

			if (this.elementNames.V() == 0)
			{
				for (int k = 0; k < p.GetAttrCount("elementname"); k++)
				{
					this.elementNames.S(p.GetAttr("elementpath", k), p.GetAttr("elementname", k));
				}
			}

			if (this.aggregateNames.V() == 0)
			{
				for (int l = 0; l < p.GetAttrCount("aggregatepath"); l++)
				{
					this.aggregateNames.S(p.GetAttr("aggregatepath", l), p.GetAttr("aggregatename", l));
				}
			}

			if (this.delimitedNames.V() == 0)
			{
				for (int m = 0; m < p.GetAttrCount("delimitedpath"); m++)
				{
					// The delimited map receives the name first and the path second.
					this.delimitedNames.S(p.GetAttr("delimitedname", m), p.GetAttr("delimitedpath", m));
				}
			}
		}
	}
}
