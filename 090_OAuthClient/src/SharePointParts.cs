using System.Collections.Generic;
using System.Net;

namespace OAuthClient
{
	/// <summary>
	/// The roles in which the SharePoint SOAP clients of src/OAuthClient.SharePointLists.cs keep the operation that made them
	/// (ListItemsClient a ClientContext, PermissionsClient a ServiceContext, ListManagementClient a ListContext; the
	/// operations implement them): no member is called through them.
	/// </summary>
	internal interface ClientContext
	{
	}

	/// <summary>See ClientContext.</summary>
	internal interface ServiceContext
	{
	}

	/// <summary>See ClientContext.</summary>
	internal interface ListContext
	{
	}

	/// <summary>
	/// The SharePoint SOAP client's listener (SharePointClient.NotifyListItem/NotifyVersion): a document of a listing
	/// (name, reference, created, modified, author, checked out by, version, folder) and a version of a document
	/// (comments, created by, created, size, URL, version).
	/// </summary>
	internal interface IBinarySink
	{
		void OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder);

		void OnVersion(string comments, string createdBy, string created, long size, string url, string version);
	}

	/// <summary>The field names and values of a SharePoint document, in order (SharePointClient's current and listed documents).</summary>
	internal sealed class FieldValueList
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void Clear() { fields.Clear(); }

		public void Add(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

		public int Count() { return fields.Count; }

		public string GetName(int index) { return fields[index].Key; }

		public string GetValue(int index) { return fields[index].Value; }
	}

	/// <summary>
	/// A column of a list that ListManagementClient adds, changes or deletes (UpdateList's Method elements).
	/// Its callers: the column operations (AddListColumnsOperation, UpdateListColumn, DeleteListColumn) call the
	/// client's setters with the inputs they name, so SetDescription takes the column type, SetRequired PrimaryKey,
	/// SetHidden ReadOnly and SetChoice the action (0 new, 1 delete, 2 update, as BuildFieldsXml reads GetAction);
	/// SetReadOnly (Required), SetOrder (MaxLength) and SetDefault (DefaultValue) keep nothing, since nothing reads them. ColumnHidden is set on its own, and
	/// BuildFieldsXml writes Hidden="FALSE" only once it was set. No caller gives a column's raw XML or its base-type
	/// flag: the column is written from its attributes.
	/// </summary>
	internal sealed class FieldDefinition
	{
		private string name = "";
		private string displayName = "";
		private string fieldType = "";
		private bool primaryKey;
		private bool readOnly;
		private int action;
		private bool columnHidden;
		private bool hiddenSet;

		public void SetName(string value) { name = value ?? ""; }

		public void SetDisplayName(string value) { displayName = value ?? ""; }

		public void SetDefault(string value) { }

		public void SetDescription(string value) { fieldType = value ?? ""; }

		public void SetOrder(int value) { }

		public void SetRequired(bool value) { primaryKey = value; }

		public void SetHidden(bool value) { readOnly = value; }

		public void SetReadOnly(bool value) { }

		public void SetChoice(int value) { action = value; }

		public void SetColumnHidden(bool value) { columnHidden = value; hiddenSet = true; }

		public string GetName() { return name; }

		public string GetDisplayName() { return displayName; }

		public string GetFieldType() { return fieldType; }

		public bool IsPrimaryKey() { return primaryKey; }

		public bool IsReadOnly() { return readOnly; }

		public int GetAction() { return action; }

		public bool IsColumnHidden() { return columnHidden; }

		public bool IsHiddenSet() { return hiddenSet; }

		public bool UsesAttributes() { return true; }

		public string GetRawXml() { return ""; }

		public bool IsFromBaseType() { return false; }
	}

	/// <summary>ListManagementClient's reader of a column's XML: made with no host and its owner (not kept: no member reads it).</summary>
	internal partial class StreamClient
	{
		public StreamClient(IParserHost host, object owner) : this(host)
		{
		}
	}

	/// <summary>The SharePoint RPC helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>A reply of the RPC service (author.dll) with its HTML entities decoded, before its status and msg lines are read.</summary>
		public static string Decode(string text) { return HtmlDecode(text); }
	}
}
