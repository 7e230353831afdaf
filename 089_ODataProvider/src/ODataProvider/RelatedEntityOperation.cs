using System;

namespace ODataProvider 
{
	internal  partial class RelatedEntityOperation : ODataRequestBuilder, CommandBase, IOperationListener 
	{
		public void WriteRelatedLink(IStreamContext e)
		{
			string text = this.Session.pp("fromtable");
			EvdeFen.Sql.ColumnInfo[] array = HashUtil.o((EvdeFen.Sql.IDataConnection)this.Connection, text);
			string text2 = "";
			if (StringUtil.Nm(this.Url))
			{
				this.Url = this.Payload.Dq("url");
			}
			string text3 = ODataRequestBuilder.BuildResourcePath(this.Url, text, e, this.useKeyFilter);
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].GetIsKey())
				{
					text2 = array[i].GetExtraInfo("other:internaldatatype");
					break;
				}
			}
			bool flag = this.Connection.GetBoolProperty("convertdatetimetogmt", false) ? this.Connection.GetBoolProperty("convertdatetimetogmt", false) : this.Connection.GetBoolProperty("ConvertToGMT", false);
			double version;
			version = this.GetODataVersionNumber();
			this.Payload.Lc("odataversion", string.Concat(this.GetODataVersionNumber()).Replace(',', '.'));
			if (!StringUtil.Nm(e.pp("UrlId")))
			{
				this.Payload.Lc("sourceid", e.pp("UrlId"));
			}
			else
			{
				this.Payload.Lc("sourceid", string.Concat(new string[]
				{
					text3,
					"(",
					this.BuildKeyPredicate(text2, e.pp("fromid"), version, "", flag, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true),
					")/"
				}));
			}
			this.Payload.Lc("destinationentityset", e.pp("navigationproperty"));
			e.ML(new ODataAssociationRemover(), this.Payload, this);
		}
		public string BuildKeyPredicate(string str, string value, double oV, string cP, bool setUTC, string df, string tf, string p, string f, bool urlMode)
		{
			return ODataFormatter.FormatLiteralWithFormats(str, value, oV, cP, setUTC, df, tf, p, f, urlMode);
		}
		public void OnRowRead(DataRow2 input)
		{
			this.Session.pY();
		}
		protected internal bool useKeyFilter;
		public string GetBody()
		{
			return "";
		}
		public void Execute(IStreamContext e)
		{
			this.Initialize(e);
			this.WriteRelatedLink(e);
		}
	}
}
