using System;

namespace ODataProvider 
{
	internal  class PagedSelectOperation : CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			ODataConnection2 connection = (ODataConnection2)e.DV("connection");
			ILifecycleRegistry stateStore = (ILifecycleRegistry)e.DV("statestore");
			ResourceHolder iterator = (ResourceHolder)stateStore.Resolve("ITERATOR");
			int pageSize = StringUtil.Tk(connection.GetConnectionProperty("PageSize"), 1000);
			CommandBase inner = this.CreateInnerOperation();
			bool useIterator = inner is ContinuationOperation && ((ContinuationOperation)inner).J(e);
			DataRow2 output = e.pI();
			StringUtil.NI(e.pe(), output, false);
			if (useIterator)
			{
				if (iterator == null)
				{
					output.Lc("RSBITERATOR_IN_USE", "true");
					output.Lc("rows@next", null);
					ResourceHolder holder = new ResourceHolder();
					holder.Resource = e.LG(inner, output);
					holder.Resource.Dk(pageSize * 5);
					holder.Resource.Dp(1);
					holder.Resource.DD(StringUtil.Tk(connection.GetConnectionProperty("Timeout"), 120));
					stateStore.Register("ITERATOR", holder);
					iterator = holder;
				}
				PagedSelectOperation.WritePage(iterator.Resource, e, pageSize);
			}
			else
			{
				output.Lc("RSBITERATOR_IN_USE", "false");
				e.LO(inner, e.pe());
			}
		}

		protected internal virtual CommandBase CreateInnerOperation()
		{
			return new ODataTableReader();
		}
		public string GetBody()
		{
			return null;
		}

		private static void WritePage(DisposableHandle rows, IStreamContext context, int pageSize)
		{
			int count = 0;
			ConnectorException error = null;

			try
			{
				while (rows.pz() && count < pageSize)
				{
					count++;
					DataRow2 row = rows.Da();
					if (count == pageSize && StringUtil.Nm(row.Dq("rows@next")))
					{
						row.Lc("rows@next", "ITERATOR:" + StringUtil.m());
					}
					if (row.px())
					{
						context.ph().DI(true);
						context.ph().DY(row.pk());
						context.ph().Dn(row.pp());
					}
					else
					{
						StringUtil.NI(row, context.ph(), false);
					}
					context.pY();
				}
			}
			catch (ConnectorException ex)
			{
				error = ex;
			}

			if (count < pageSize || error != null)
			{
				rows.Dr();
				((ILifecycleRegistry)context.DV("statestore")).Unregister("ITERATOR");
				if (error != null)
				{
					throw error;
				}
			}
		}
	}
	internal  class UpdateOperation : SqlBatchWriter 
	{
		public  override void OnExecute(IStreamContext b4)
		{
			base.Initialize(b4, EvdeFen.Sql.StatementType.UPDATE);
			this.ignoreErrors = (this.Statement == null || ((EvdeFen.Sql.SqlUpdateStatement)this.Statement).GetSelect() != null);
			if (!this.ignoreErrors)
			{
				try
				{
					this.Payload.Lc("httpmethod", this.GetBatchPrefix());
					this.ExecuteUpdate(b4, this.columnMap, new ODataCountReader(), this.keyColumn, "", this.tableName, "update", this.Statement.GetCriteria());
				}
				catch (ConnectorException ex)
				{
					if (StringUtil.CJ(ex).Contains("Resource not found for the segment") || StringUtil.CJ(ex).Contains("The specified entity does not exist.") || StringUtil.CJ(ex).Contains("Resource could not be discovered.") || StringUtil.CJ(ex).Contains("Id is malformed."))
					{
						throw new InternalException(StringUtil.CJ(ex));
					}
					throw;
				}
				return;
			}
			this.ExecuteBatch(b4);
		}
		protected internal  override string GetBatchPrefix()
		{
			if (!StringUtil.Nm(this.Payload.Dq("")))
			{
				this.httpMethod = this.Payload.Dq("");
			}
			else if (!StringUtil.Nm(this.Connection.GetConnectionProperty("UpdateHTTPMethod")))
			{
				this.httpMethod = StringUtil.Nx(this.Connection.GetConnectionProperty("UpdateHTTPMethod"));
			}
			else if (this.ignoreErrors && StringUtil.Nm(this.httpMethod))
			{
				this.httpMethod = ((this.GetODataVersionNumber() >= 3.0) ? "PATCH" : "PUT");
			}
			return this.httpMethod;
		}
		protected internal  override void SubmitBatch(BulkRowsManager manager, DataRow2[] rows)
		{
			base.WriteResultRows(this.Session, manager, this.propertyValues, rows, this.UseIdUrl, this.keyValueList);
		}
		protected internal  override void AddBatchRequest(int index, string text, BatchRequestBuilder builder, RowSource row, ColumnBinding binding, string body)
		{

			DataRow2 keyMessage = ODataRequestBuilder.BuildKeyMessage(this.Session, row, binding);
			string keyPredicate = this.BuildKeyPredicate(this.headerMap, this.Table, this.GetODataVersionNumber(), false, keyMessage, "");
			base.AddBatchRequest(index, text, builder, row, binding, StringUtil.Tf(body, keyPredicate + this.GetKeyPrefix()));
			ArgumentList keyValues = new ArgumentList();
			if (this.UseIdUrl)
			{
				if (keyPredicate != null)
				{
					keyValues.S("Id", keyPredicate);
				}
			}
			else
			{
				KeyEnumerator keys;
				keys = this.propertyValues.v();
				while (keys.OUI())
				{
					string key = (string)keys.OUL();
					string columnName = this.propertyValues.N(key);
					if (row.GetOrdinal(columnName.ToLower()) > -1)
					{
						string value = row.GetStringValue(row.GetOrdinal(columnName.ToLower()));
						if (value != null)
						{
							keyValues.S(columnName, value);
						}
					}
				}
			}
			this.keyValueList.Add(keyValues);
		}
		protected internal string tableName = "";
		protected internal string keyColumn = "";
		protected internal string httpMethod = "";
		protected internal ObjectList keyValueList = new ObjectList();
		internal KeyValueMap<string, EvdeFen.Sql.ColumnInfo> columnMap = new KeyValueMap<string, EvdeFen.Sql.ColumnInfo>();
	}
	internal  class FieldDescriptor 
	{
		public FieldDescriptor(bool isSelected, bool isNullable, string name, string type, string alias, string label, bool isRequired)
		{
			this.IsSelected = isSelected;
			this.Name = name;
			this.IsNullable = isNullable;
			this.Type = type;
			this.Alias = alias;
			this.Label = label;
			this.IsRequired = isRequired;
		}
		public ItemList2<string> Values;
		public string Name = "";
		public bool IsSelected;
		public bool IsNullable;
		public string Type = "";
		public string Alias = "";
		public string Label = "";
		public bool IsRequired;
	}
	internal  class AccessTokenStep : ServicePrincipalAuthenticator, CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			base.Authenticate(e, new OAuth2RequestProvider("AccessToken"));
		}
	}
	internal  class AuthUrlStep : AzureAdOpenIdAuthenticator, CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			base.Authenticate(e, new OAuth2RequestProvider("AuthURL"));
		}
	}
	internal  class AzureAdAuthOperation : OAuthRequestBuilder, CommandBase 
	{
  public string GetBody()
  {
   return "";
  }
		public void Execute(IStreamContext e)
		{
			base.Initialize(e);
			if (StringUtil.TL(this.Connection.GetConnectionProperty("AuthScheme"), "AzureAD"))
			{
				new AccessTokenStep().Execute(e);
				return;
			}
			base.GetOAuthAccessToken(e);
		}
		protected internal  override void ApplyExtraParameters()
		{
			this.Session.LO(new AccessTokenFetcher(), this.Payload);
		}
	}
	internal  class AuthUrlOperation : OAuthRequestBuilder, CommandBase 
	{
  public string GetBody()
  {
   return "";
  }
		public void Execute(IStreamContext e)
		{
			base.Initialize(e);
			if (StringUtil.TL(this.Connection.GetConnectionProperty("AuthScheme"), "AzureAD"))
			{
				new AuthUrlStep().Execute(e);
				return;
			}
			base.GetOAuthAccessToken(e);
		}
		protected internal  override void ApplyExtraParameters()
		{
			this.Session.LO(new OAuthAuthorizer(), this.Payload);
		}
	}
	internal  class HttpHeader2 
	{
		public HttpHeader2(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}
		public string Format()
		{
			return this.name + ": " + this.value;
		}
		private string name;
		private string value;
	}
	internal  class RelatedEntityOperation : ODataRequestBuilder, CommandBase, IOperationListener 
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
