/*
 * Holds a catalog name, a schema name and an extra info list, read through InfoUtilities. The
 * CreateFrom methods and Clone build new instances that refer to the same list object as their
 * source whenever the source has one.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Holds information about schema.
    /// </summary>
    public sealed class SchemaInfo : IExtraInfo
    {
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly IList<string> _extraInfo;

        public SchemaInfo(string catalogName, string schemaName, IList<string> extraInfo)
        {
            this._catalogName = catalogName;
            this._schemaName = schemaName;
            this._extraInfo = extraInfo;
        }

        /// <summary>
        /// Keeps the base's extra info list but takes new names; baseInfo must not be null.
        /// </summary>
        public static SchemaInfo CreateFrom(
                SchemaInfo baseInfo,
                string catalogName,
                string schemaName)
        {
            return new SchemaInfo(catalogName, schemaName, baseInfo._extraInfo);
        }

        /// <summary>
        /// Merges extraInfo into the base list in place when that list exists, so baseInfo sees the
        /// new entries as well; a null base list gets a new list.
        /// </summary>
        public static SchemaInfo CreateFrom(
                SchemaInfo baseInfo,
                Hashtable extraInfo)
        {
            return new SchemaInfo(
                    baseInfo._catalogName,
                    baseInfo._schemaName,
                    InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
        }

        /// <summary>
        /// Gets the catalog name which the schema is in.
        /// </summary>
        public string GetCatalogName()
        {
            return _catalogName;
        }

        /// <summary>
        /// Gets the schema name.
        /// </summary>
        public string GetSchemaName()
        {
            return _schemaName;
        }

        /// <summary>
        /// Matches names ignoring case and falls back to the OTHER: prefixed name when the plain
        /// name is missing.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }

        public SchemaInfo Clone()
        {
            return new SchemaInfo(_catalogName, _schemaName, _extraInfo);
        }
    }
}
