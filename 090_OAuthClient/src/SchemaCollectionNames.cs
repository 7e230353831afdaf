using System;

namespace OAuthClient {
    internal class SchemaCollectionNames {

        public SchemaCollectionNames()
        {
        }
        /// <summary>
        /// Stores all information about the data source (driver, DBMS, connection).
        /// </summary>
        public static readonly String DataSourceInformation = "DataSourceInformation";

        /// <summary>
        /// Stores all supported databases, where applicable.
        /// </summary>
        public static readonly String Databases = "Databases";

        /// <summary>
        /// Stores all supported native types.
        /// </summary>
        public static readonly String DataTypes = "DataTypes";

        /// <summary>
        /// Stores all supported types of metadata.
        /// </summary>
        public static readonly String MetaDataCollections = "MetaDataCollections";

        /// <summary>
        /// Stores all reserved keywords.
        /// </summary>
        public static readonly String ReservedWords = "ReservedWords";

        /// <summary>
        /// Stores all available restrictions.
        /// </summary>
        public static readonly String Restrictions = "Restrictions";

        /// <summary>
        /// Stores all available connection properties and their default values.
        /// </summary>
        public static readonly String ConnectionProperties = "ConnectionProperties";

        /// <summary>
        /// Stores all available database tables and views.
        /// </summary>
        public static readonly String Tables = "Tables";

        /// <summary>
        /// Stores all available table columns.
        /// </summary>
        public static readonly String Columns = "Columns";

        /// <summary>
        /// Stores all available database views.
        /// </summary>
        public static readonly String Views = "Views";

        /// <summary>
        /// Stores all database view columns.
        /// </summary>
        public static readonly String ViewColumns = "ViewColumns";

        /// <summary>
        /// Stores all database procedures.
        /// </summary>
        public static readonly String Procedures = "Procedures";

        /// <summary>
        /// Stores all procedure parameters.
        /// </summary>
        public static readonly String ProcedureParameters = "ProcedureParameters";

        /// <summary>
        /// Stores all indexes.
        /// </summary>
        public static readonly String Indexes = "Indexes";

        /// <summary>
        /// Stores all columns involved in an index.
        /// </summary>
        public static readonly String IndexColumns = "IndexColumns";

        /// <summary>
        /// Stores all column that are part of a foreign key, either as a foreign key column or as a foreign key referenced column.
        /// </summary>
        public static readonly String ForeignKeys = "ForeignKeys";

        /// <summary>
        /// Stores the set of users in the database.
        /// </summary>
        public static readonly String Users = "Users";
    }
}
