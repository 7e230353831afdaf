using System;

namespace ODataProvider 
{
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
}
