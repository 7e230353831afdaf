using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Holds information about primary key.
    /// </summary>
    public sealed class PrimaryKeyInfo : IExtraInfo
    {
        /// <summary>
        /// Instances hold the extra-info list they were given, and it is never copied, so
        /// CreateFrom and Clone share that one list.
        /// </summary>
        private readonly short _keySeq;
        private readonly string _keyName;
        private readonly string _catalogName;
        private readonly string _schemaName;
        private readonly string _tableName;
        private readonly string _columnName;
        private readonly IList<string> _extraInfo;

        /// <summary>
        /// The parameter _keyName hides the field, so the "this." qualifier is needed for the
        /// assignment to reach the field.
        /// </summary>
        public PrimaryKeyInfo(
                short keySeq,
                string _keyName,
                string catalogName,
                string schemaName,
                string tableName,
                string columnName,
                IList<string> extraInfo)
        {
            this._keySeq = keySeq;
            this._keyName = _keyName;
            this._catalogName = catalogName;
            this._schemaName = schemaName;
            this._tableName = tableName;
            this._columnName = columnName;
            this._extraInfo = extraInfo;
        }

        /// <summary>
        /// Gets the key sequence number within primary key.
        /// </summary>
        public short GetKeySeq()
        {
            return _keySeq;
        }

        /// <summary>
        /// Gets the name of the primary key, null when not defined.
        /// </summary>
        public string GetKeyName()
        {
            return _keyName;
        }

        /// <summary>
        /// Gets the catalog name the primary key is in.
        /// </summary>
        public string GetCatalogName()
        {
            return _catalogName;
        }

        /// <summary>
        /// Gets the schema name the primary key is in.
        /// </summary>
        public string GetSchemaName()
        {
            return _schemaName;
        }

        /// <summary>
        /// Gets the tableName the primary key is in.
        /// </summary>
        public string GetTableName()
        {
            return _tableName;
        }

        /// <summary>
        /// Gets the column name in the table that the primary key is mapped to.
        /// </summary>
        public string GetColumnName()
        {
            return _columnName;
        }

        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }

        /// <summary>
        /// Takes only the extra info from baseInfo and uses the arguments for every other field.
        /// Throws on a null baseInfo.
        /// </summary>
        public static PrimaryKeyInfo CreateFrom(
                PrimaryKeyInfo baseInfo,
                short keySeq,
                string _keyName,
                string catalogName,
                string schemaName,
                string tableName,
                string columnName)
        {
            return new PrimaryKeyInfo(
                    keySeq,
                    _keyName,
                    catalogName,
                    schemaName,
                    tableName,
                    columnName,
                    baseInfo._extraInfo);
        }

        public PrimaryKeyInfo Clone()
        {
            return new PrimaryKeyInfo(
                    _keySeq,
                    _keyName,
                    _catalogName,
                    _schemaName,
                    _tableName,
                    _columnName,
                    _extraInfo);
        }
    }
}
