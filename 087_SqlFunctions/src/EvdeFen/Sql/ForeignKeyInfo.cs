using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Represent a ForeignKey in the data source.
    /// </summary>
    public sealed class ForeignKeyInfo : IExtraInfo
    {
        private readonly string _pkCatalogName;
        private readonly string _pkSchemaName;
        private readonly string _pkTableName;
        private readonly string _pkColumnName;

        private readonly string _fkCatalogName;
        private readonly string _fkSchemaName;
        private readonly string _fkTableName;
        private readonly string _fkColumnName;

        private readonly string _pkName;
        private readonly string _fkName;

        private readonly short _keySeq;

        private readonly int _deferrability;

        private readonly IList<string> _extraInfo;

        //    The possible IMPORT_KEY values for <see cref="ForeignKeyInfo"/> 
        public const short IMPORTEDKEY_CASCADE = 0;

        public const short IMPORTEDKEY_RESTRICT = 1;

        public const short IMPORTEDKEY_SETNULL = 2;

        public const short IMPORTEDKEY_NOACTION = 3;

        public const short IMPORTEDKEY_SETDEFAULT = 4;

        public const short IMPORTEDKEY_INITIALLYDEFERRED = 5;

        public const short IMPORTEDKEY_INITIALLYIMMEDIATE = 6;

        public const short IMPORTEDKEY_NOTDEFERRABLE = 7;
        //
        //The possible DEFERRABILITY values for this object.
        //
        public const int DEFERRABILITY_INITIALLYDEFERRED = 5;

        public const int DEFERRABILITY_INITIALLYIMMEDIATE = 6;

        public const int DEFERRABILITY_NOTDEFERRABLE = 7;

        /// <summary>
        /// Initializes a new instance of the ForeignInfo class.
        /// </summary>
        /// <param name="keySeq">Sequential column ordinal</param>
        /// <param name="pkCatalogName">Primary key catalog column name, may be null</param>
        /// <param name="pkschemaName">Primary key schema column, may be null</param>
        /// <param name="pktableName">Primary key table column</param>
        /// <param name="pkcolumnName">Primary key column, cannot be null</param>
        /// <param name="fkCatalogName">FK catalog name, may be null</param>
        /// <param name="fkschemaName">FK schema name, may be null</param>
        /// <param name="fktableName">FK table name, cannot be null</param>
        /// <param name="fkcolumnName">FK column name, cannot be null</param>
        /// <param name="pkName">Primary key name, cannot be null</param> 
        /// <param name="fkName">Foreign key name, cannot be null</param> 
        /// <param name="deferrability">Foreign key deferrability</param>
        /// <param name="extraInfo">Extra info, may be null</param>
        public ForeignKeyInfo(
            // Sequential column ordinal
            short keySeq,
            // Primary key catalog column, may be null
            string pkCatalogName,
            // Primary key schema column, may be null
            string pkschemaName,
            // Primary key table column, cannot be null
            string pktableName,
            // Primary key column, cannot be null
            string pkcolumnName,
            // FK catalog name, may be null
            string fkCatalogName,
            // FK schema name, may be null
            string fkschemaName,
            // FK table name, cannot be null
            string fktableName,
            // FK column name, cannot be null
            string fkcolumnName,
            // Primary key name, cannot be null  
            string pkName,
            // Foreign key name, cannot be null 
            string fkName,
            // Foreign key deferrability
            int deferrability,
            // Extra info, may be null
            IList<string> extraInfo)
        {
            _keySeq = keySeq;
            _pkCatalogName = pkCatalogName;
            _pkSchemaName = pkschemaName;
            _pkTableName = pktableName;
            _pkColumnName = pkcolumnName;

            // FK parameters
            _fkCatalogName = fkCatalogName;
            _fkSchemaName = fkschemaName;
            _fkTableName = fktableName;
            _fkColumnName = fkcolumnName;

            // Miscellaneous properties
            _pkName = pkName;
            _fkName = fkName;
            _deferrability = deferrability;

            _extraInfo = extraInfo;
        }

        public static ForeignKeyInfo CreateFrom(
            ForeignKeyInfo keyInfo,
            short keySeq,
            string pkCatalogName,
            string pkSchemaName,
            string pkTableName,
            string pkColumnName,
            string fkCatalogName,
            string fkSchemaName,
            string fkTableName,
            string fkColumnName,
            string pkName,
            string fkName,
            int deferrability)
        {
            // The new key shares the extra info list of keyInfo; it is not copied, so changes to
            // that list show up in both objects.
            return new ForeignKeyInfo(keySeq, pkCatalogName, pkSchemaName, pkTableName, pkColumnName, fkCatalogName,
                fkSchemaName, fkTableName, fkColumnName, pkName, fkName, deferrability, keyInfo._extraInfo);
        }

        public short GetKeySeq()
        {
            return _keySeq;
        }

        public string GetPkCatalogName()
        {
            return _pkCatalogName;
        }

        public string GetPkSchemaName()
        {
            return _pkSchemaName;
        }

        public string GetPkTableName()
        {
            return _pkTableName;
        }

        public string GetPkColumnName()
        {
            return _pkColumnName;
        }

        public string GetFkCatalogName()
        {
            return _fkCatalogName;
        }

        public string GetFkSchemaName()
        {
            return _fkSchemaName;
        }

        public string GetFkTableName()
        {
            return _fkTableName;
        }

        public string GetFkColumnName()
        {
            return _fkColumnName;
        }

        public string GetPkName()
        {
            return _pkName;
        }

        public string GetFkName()
        {
            return _fkName;
        }

        public int GetDeferrability()
        {
            return _deferrability;
        }

        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }

        public ForeignKeyInfo Clone()
        {
            // The clone shares the same extra info list, so changes to that list are visible
            // through both objects.
            return new ForeignKeyInfo(_keySeq, _pkCatalogName, _pkSchemaName, _pkTableName, _pkColumnName,
                _fkCatalogName, _fkSchemaName, _fkTableName, _fkColumnName, _pkName, _fkName, _deferrability,
                _extraInfo);
        }
    }    
}
