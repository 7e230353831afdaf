/*
 * Reads every version of one list item and pushes one vector item per version, with values placed
 * in the columns the caller names in internalname. Exec builds columnIndex from those inputs, then
 * GETs the item's Versions; the ODataParser calls Visit for each version entry. Visit maps each
 * property to a column through GetColumnIndex and fills it with AddValue. Content type ids,
 * taxonomy, user and lookup values put their text in the named column and, where a matching _id
 * column exists, their id there, joining several values with ';'. Exec sets operationContext and
 * columnIndex before the request, and Visit reads them.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Gets the field values of each version of a single item.
	/// </summary>
	internal class ListItemFieldValuesOperation : MelmeTro.MIRORELOperation , IVisitor {
		
		public void Exec(MelmeTro.MIRORELContext context) {
			operationContext = context;
			ODataParser utilityListener = new ODataParser(this, false);
			SharePointConnection listHelper = new SharePointConnection(context, utilityListener);
			listHelper.Configure();

			string tableName = context.GetInput("originaltablename");
			if (StringUtil2.IsNullOrEmpty(tableName)) {
				throw ResourceStrings.CreateException("SharePointException", "A list name must be specified.");
			}

			string id = context.GetInput("itemid");
			if (StringUtil2.IsNullOrEmpty(id)) {
				throw ResourceStrings.CreateException("SharePointException", "A item id must be specified.");
			}

			// Maps each normalized column name to the position of its internalname input.
			columnIndex = new HeaderCollection();

			int count = operationContext.GetInputCount("internalname");

			// A name already present is stored again as name plus _id. For example, the inputs
			// Editor, Editor give Editor mapped to 0 and Editor_id mapped to 1, which is how
			// AddComplexValue finds the id column.
			for (int i = 0; i < count; i++) {
				String normalizedKey = StringUtil2.NormalizeKey(operationContext.GetInput("internalname", i));
				if (columnIndex.ContainsKey(normalizedKey)) {
					columnIndex.Put(normalizedKey + "_id", i);
				}
				else {
					columnIndex.Put(normalizedKey, i);
				}
			}

			// {0} is the list title and {1} the item id, both passed through EncodeNames.
			string endpoint = StringUtil2.Format(listHelper.GetApiUrl() + "/lists/getbytitle('{0}')/Items({1})/Versions", listHelper.EncodeNames(new string [2] {tableName, id}));

			listHelper.SendRequest(context, endpoint, "GET", null);

			if (utilityListener.GetError() != null) {
				throw utilityListener.GetError();
			}
		}

		public String Info() {
			return null;
		}
        public void Visit(ODataEntry entry) {
			// Set on every Visit so each pushed version uses the column layout from columnIndex.
			operationContext.GetOutputItem().UseVectorItem(true);
			operationContext.GetOutputItem().SetKeyIndex(columnIndex);

			ItemList2 values = new ItemList2();
			// Sized to the column count so that every index taken from columnIndex is in range.
			values.SetSize(columnIndex.GetCount());

			for (int i = 0; i < entry.PropertyNames.Count(); i++) {
				// Property names are decoded with FieldTypeNames before the column lookup.
				String internalName = FieldTypeNames.DecodeFieldName((string)entry.PropertyNames.Get(i));

				Object item = entry.PropertyValues.Get(i);

                AddValue(values, internalName, item);
			}

			operationContext.GetOutputItem().SetValues(values);

			operationContext.PushItem();
		}

		private void AddValue(ItemList2 values, string internalName, Object item) {
			int index = GetColumnIndex(internalName);

			// Properties without a requested column are dropped. String values replace the slot,
			// complex values are appended, and other value types are ignored.
			if (index != -1) {
				if (item is string) {
					values.Set(index, (string)item);
				} else if (item is ODataEntry) {
					ODataEntry value = (ODataEntry)item;
					// For a collection, the element type comes from the collection's type name;
					// for example, Collection(SP.FieldUserValue) gives SP.FieldUserValue. Each
					// ODataEntry element is then appended in turn.
					if (value.IsCollection) {
						string s = ExtractTypeName(value.Type);
						for (int i = 0; i < value.PropertyValues.Count(); i++) {
							if (value.PropertyValues.Get(i) is ODataEntry) {
								AddComplexValue(values, index, internalName, s, (ODataEntry)value.PropertyValues.Get(i));
							}
						}
					} else {
						AddComplexValue(values, index, internalName, value.Type, value);
					}
				}
			}
		}

		private string FindProperty(string propertyName, ItemList2 keys, ItemList2 values) {
			// Returns the first string value whose key matches ignoring case. It returns null when
			// either list is missing, when their lengths differ, or when no string value matches.
			if (keys != null && values != null && keys.Count() == values.Count()) {
				for (int i = 0; i < keys.Count(); i++) {
					if (StringUtil2.EqualsIgnoreCase(propertyName, (string)keys.Get(i))) {
						Object rv = values.Get(i);
						if (rv is string) {
							return (string)rv;
						}
					}
				}
			}
			return null;
		}

		private string ExtractTypeName(string typeName) {
			// Returns the text between the first '(' and the first ')'. If either is missing or
			// they are out of order, the name is returned unchanged.
			int i = typeName.IndexOf("(");
			int j = typeName.IndexOf(")");

			if (i >= 0 && j >= 0 && i < j) {
				return StringHelper.Substring(typeName, i + 1, j);
			}

			return typeName;
		}

		private int GetColumnIndex(string normalizedInternalName) {
			int v = -1;

			String normalizedKey = normalizedInternalName;

			// A leading OData_ is removed before normalizing, so OData_Title and Title look up the
			// same column.
			if (normalizedKey.StartsWith(ODataPrefix)) {
				normalizedKey = StringHelper.Substring(normalizedKey, ODataPrefix.Length, normalizedKey.Length);
			}

			normalizedKey = StringUtil2.NormalizeKey(normalizedKey);

			// -1 tells callers that no requested column matches.
			if (columnIndex.ContainsKey(normalizedKey)) {
				v = (int)columnIndex.Get(normalizedKey);
			}
			return v;
		}

		/// <summary>
		/// Joins values with ';': an empty slot takes the value, then a and b give a;b. A null
		/// value from FindProperty leaves the slot null or adds a trailing ';'.
		/// </summary>
		private void AppendValue(ItemList2 values, int index, string concatThis) {
			string s = (string) values.Get(index);
			if (s == null) {
				values.Set(index, concatThis);
			}
			else {
				values.Set(index, s + ";" + concatThis);
			}
		}

		private void AddComplexValue(ItemList2 values, int index, string internalName, string type, ODataEntry item) {
			// Types other than the four listed add nothing.
			if (StringUtil2.EqualsIgnoreCase(ContentTypeIdType, type)) {
				AppendValue(values, index, FindProperty("StringValue", item.PropertyNames, item.PropertyValues));

			}

			else if (StringUtil2.EqualsIgnoreCase(TaxonomyFieldValueType, type)) {
				AppendValue(values, index, FindProperty("Label", item.PropertyNames, item.PropertyValues));

				// The id column is looked up as internalName plus _id, the key Exec stores for a
				// repeated input name.
				int index2 = GetColumnIndex(internalName + "_id");
				if (index2 != -1) {

					AppendValue(values, index2, FindProperty("WssId", item.PropertyNames, item.PropertyValues));
				}
			} 

			else if (StringUtil2.EqualsIgnoreCase(FieldUserValueType, type) || StringUtil2.EqualsIgnoreCase(FieldLookupValueType, type)) {
				AppendValue(values, index, FindProperty("LookupValue", item.PropertyNames, item.PropertyValues));

				int index2 = GetColumnIndex(internalName + "_id");
				if (index2 != -1) {

					AppendValue(values, index2, FindProperty("LookupId", item.PropertyNames, item.PropertyValues));
				}

			}

		}

        MelmeTro.MIRORELContext operationContext;
        HeaderCollection columnIndex;

		private static readonly String ODataPrefix = "OData_";

		private static readonly String ContentTypeIdType = "SP.ContentTypeId";
		private static readonly String TaxonomyFieldValueType = "SP.Taxonomy.TaxonomyFieldValue";
		private static readonly String FieldUserValueType = "SP.FieldUserValue";
		private static readonly String FieldLookupValueType = "SP.FieldLookupValue";
	}
}
