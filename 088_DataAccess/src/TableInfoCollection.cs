/*
 * Holds TableInfo items in a SearchableCollection, keys them by table name and orders them by
 * catalog, then schema, then table name. IndexOf builds a probe TableInfo from the three parts and
 * returns the position of the first item that compares equal, or -1. Field lookups recognise a
 * fixed set of field names and fall back to the table name, and a search on TableName can also
 * succeed through the InternalTableName extra info. The index and key error hooks throw
 * ProviderException with the bad value.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    // TableInfoCollection — collection of TableInfo objects
    internal class TableInfoCollection : SearchableCollection<TableInfo>
    {
        public TableInfoCollection(TableInfo[] values) : base(values)
        {
        }

        public TableInfoCollection() : base(new TableInfo[0])
        {
        }

        public TableInfo GetAt(int index)
        {
            return GetItem(index);
        }

        public TableInfo GetByName(string name)
        {
            return GetByKey(name);
        }

        public TableInfo[] ToArray()
        {
            return items.T();
        }

        public int IndexOf(string catalog, string schema, string table)
        {
            int count = GetCount();
            // The probe has only catalog, schema and table set, which are the parts Compare looks
            // at.
            TableInfo val = new TableInfo(catalog, schema, table, null, null, null, false, null);
            for (int m = 0; m < count; m++)
            {
                // An item whose access or comparison throws is skipped, and the search goes on to
                // the next index.
                try
                {
                    TableInfo val2 = GetAt(m);
                    if (Compare(val, val2) == 0)
                    {
                        return m;
                    }
                }
                catch (Exception)
                {
                }
            }
            return -1;
        }

        public override string GetExtraInfo3(int index, string name)
        {
            return GetItem(index).GetExtraInfo(name);
        }

        public override string GetExtraInfo2(string key, string name)
        {
            return GetByKey(key).GetExtraInfo(name);
        }

        public override string[] GetExtraInfoValues(int index, string name)
        {
            return GetItem(index).ListExtraInfoNames();
        }

        public override string[] GetExtraInfoValues(string key)
        {
            return GetByKey(key).ListExtraInfoNames();
        }

        /// <summary>
        /// A null item sorts before any non-null one, and two nulls are equal. Otherwise the first
        /// non-zero CompareStrings result for catalog, schema and table name decides. For example,
        /// (c, a, T) sorts before (c, b, A) because the schemas differ first.
        /// </summary>
        public override int Compare(TableInfo left, TableInfo right)
        {
            if (left != null)
            {
                if (right != null)
                {
                    int e = CompareStrings(left.GetCatalogName(), right.GetCatalogName());
                    if (e != 0)
                    {
                        return e;
                    }
                    e = CompareStrings(left.GetSchemaName(), right.GetSchemaName());
                    if (e != 0)
                    {
                        return e;
                    }
                    return CompareStrings(left.GetTableName(), right.GetTableName());
                }
                return 1;
            }
            if (right != null)
            {
                return -1;
            }
            return 0;
        }

        protected internal override string GetKey(TableInfo item)
        {
            // The key is only the table name, so tables with the same name in different catalogs
            // or schemas share a key.
            return item.GetTableName();
        }

        protected internal override string GetFieldValue(TableInfo item, string field)
        {
            if (StringUtil.Iq("CatalogName", field))
            {
                return item.GetCatalogName();
            }
            if (StringUtil.Iq("SchemaName", field))
            {
                return item.GetSchemaName();
            }
            if (StringUtil.Iq("TableName", field))
            {
                return item.GetTableName();
            }
            if (StringUtil.Iq("InternalTableName", field))
            {
                return item.GetExtraInfo("InternalTableName");
            }
            if (StringUtil.Iq("TableType", field))
            {
                return item.GetTableType();
            }
            // Field names that are not recognised fall back to the table name.
            return item.GetTableName();
        }

        protected internal override bool Matches(TableInfo item, int option, string value, string field)
        {
            // Option 1001 ignores value and field and keeps only items that are not marked hidden.
            if (option == 1001)
            {
                return !item.GetIsHidden();
            }
            // For the TableName field, an item with a non-empty InternalTableName passes when that
            // value matches. Otherwise the normal check on the table name applies.
            if (field != null && field.Equals("TableName"))
            {
                string text = item.GetExtraInfo("InternalTableName");
                if (text != null && text.Length > 0 && base.Matches(item, option, value, "InternalTableName"))
                {
                    return true;
                }
            }
            return base.Matches(item, option, value, field);
        }

        protected internal override void ThrowIndexOutOfRange(int index)
        {
            throw new ProviderException("SqlException", ErrorFactory.a("Invalid table index [{0}].", new object[]
            {
                index
            }));
        }

        protected internal override void ThrowKeyNotFound(string key)
        {
            throw new ProviderException("SqlException", ErrorFactory.a("Invalid table name '{0}'", new object[]
            {
                key
            }));
        }
    }
}
