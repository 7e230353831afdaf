using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	 /// <summary>
	 /// Represent an table index.
	 /// </summary>
	 public sealed class IndexInfo : IExtraInfo
	 {
		public const int INDEX_TYPE_STATISTIC = 0;

		public const int INDEX_TYPE_CLUSTERED = 1;

		public const int INDEX_TYPE_HASHED = 2;

		public const int INDEX_TYPE_OTHER = 3;

		public readonly string _catalogName;

        public readonly string _schemaName;

        public readonly string _tableName;

        public readonly string _indexName;

        public readonly string _columnName;

        public readonly string _sortOrder;

        public readonly bool _isUnique;

        public readonly bool _isPrimary;

        public readonly int _Type;

        public readonly int _ordinal;

        public readonly IList<string> _extraInfo;

		 /// <summary>
		 /// Constructor.
		 /// </summary>
		 /// <param name="catalogName">Catalog name.null if catalogs are not supported.</param>
		 /// <param name="schemaName">Schema name.Null if schemas are not supported.</param>
		 /// <param name="tableName">Table name.Not allowed to be null</param>
		 /// <param name="indexName">Index name, Update this field if an index does not have it name.
		 /// Not allowed to be null to make implementation more uniform</param>
		 /// <param name="columnName">Column name this index applies to.</param>
		 /// <param name="isUnique">Indicates that each index value is unique(true) or not unique(false).</param>
		 /// <param name="isPrimary">Indicates that each index value is the primary key column(true) or not(false).</param>
		 /// <param name="type">Index type, its either INDEX_TYPE_STATISTIC,INDEX_TYPE_CLUSTERED,INDEX_TYPE_HASHED or INDEX_TYPE_OTHER.</param>
		 /// <param name="sortOrder">"A"(acsending) or "D"(descending) sort sequence.Null if the value is not supported by the source.</param>
		 /// <param name="ordinal">Record number representing the position or rank.</param>
		 /// <param name="extraInfo">Additional driver specified attributes in name-value pairs.</param>
		 public IndexInfo(
             string catalogName,
             string schemaName,
             string tableName,
             string indexName,
             string columnName,
			 bool isUnique,
             bool isPrimary,
             int type,
             string sortOrder,
             int ordinal,
			 IList<string> extraInfo)
		 {
			 _catalogName = catalogName;
			 _schemaName = schemaName;
			 _tableName = tableName;
			 _indexName = indexName;
			 _columnName = columnName;
			 _isUnique = isUnique;
			 _isPrimary = isPrimary;
			 _Type = type;
			 _sortOrder = sortOrder;
			 _ordinal = ordinal;
			 _extraInfo = extraInfo;
		 }

        public static IndexInfo CreateFrom(
            IndexInfo baseInfo,
            string catalogName,
            string schemaName,
            string tableName,
            string indexName,
            string columnName,
            bool isUnique,
            bool isPrimary,
            int type,
            string sortOrder,
            int ordinal)
        {
            // The extra info list is taken from baseInfo by reference; only the other fields come
            // from the arguments.
            return new IndexInfo(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type,
                sortOrder, ordinal, baseInfo._extraInfo);
        }

		public static IndexInfo CreateFrom(IndexInfo baseInfo, Hashtable extraInfo)
		{
			// CreateExtraInfo may add to or update baseInfo's existing list in place, so baseInfo
			// can see the merged properties too.
			return new IndexInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, baseInfo._indexName,
				baseInfo._columnName, baseInfo._isUnique, baseInfo._isPrimary, baseInfo._Type, baseInfo._sortOrder, baseInfo._ordinal,
				InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}

		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetSchemaName()
		{
			return _schemaName;
		}

		public string GetTableName()
		{
			return _tableName;
		}

		public string GetIndexName()
		{
			return _indexName;
		}

		public string GetColumnName()
		{
			return _columnName;
		}

		public int GetType()
		{
			return _Type;
		}

		public string GetSortOrder()
		{
			return _sortOrder;
		}

		public bool GetIsUnique()
		{
			return _isUnique;
		}

		public bool GetIsprimary()
		{
			return _isPrimary;
		}

		public int GetOrdinal()
		{
			return _ordinal;
		}

		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}

		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}

		public IndexInfo Clone()
		{
			// The clone shares the extra info list instead of copying it.
			return new IndexInfo(_catalogName, _schemaName, _tableName, _indexName, _columnName, _isUnique, _isPrimary, _Type, _sortOrder, _ordinal,
				_extraInfo);
		}
	}
}
