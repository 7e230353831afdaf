/*
 * Holds a stored procedure's catalog, schema, name, type, hidden flag, description and extra info
 * list, all fixed at construction. Extra info is read through InfoUtilities, so lookups ignore
 * case and fall back to the OTHER: prefixed name. The CreateFrom methods and Clone make new
 * instances that reuse the source's list object. The exception is a Hashtable merged into a null
 * list, which creates a new one.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Holds information about stored procedure.
    /// </summary>
    public sealed class SpInfo : IExtraInfo
    {
        private readonly string _catalogName;
        private readonly string _schemaName;
        private readonly string _procedureName;
        private readonly string _procedureType;
        private readonly string _description;
        private readonly bool _isHidden;
        /// <summary>
        /// Flat name and value list, possibly null; a null list makes GetExtraInfo return null and
        /// ListExtraInfoNames return an empty array.
        /// </summary>
        private readonly IList<string> _extraInfo;

        /// <summary>
        /// Shorter form that sets the hidden flag to false.
        /// </summary>
        public SpInfo(
                string catalogName,
                string schemaName,
                string procedureName,
                string procedureType,
                string description,
                IList<string> extraInfo)
            : this(
                catalogName,
                schemaName,
                procedureName,
                procedureType,
                false,
                description,
                extraInfo)
        {
        }

        /// <summary>
        /// Arguments are stored without checks, so any of the strings may be null.
        /// </summary>
        public SpInfo(
                string catalogName,
                string schemaName,
                string procedureName,
                string procedureType,
                bool isHidden,
                string description,
                IList<string> extraInfo)
        {
            this._catalogName = catalogName;
            this._schemaName = schemaName;
            this._procedureName = procedureName;
            this._procedureType = procedureType;
            this._isHidden = isHidden;
            this._description = description;
            this._extraInfo = extraInfo;
        }

        /// <summary>
        /// Takes only the extra info list from baseInfo, and every other field from the arguments;
        /// baseInfo must not be null.
        /// </summary>
        public static SpInfo CreateFrom(
                SpInfo baseInfo,
                string catalogName,
                string schemaName,
                string procedureName,
                string procedureType,
                bool isHidden,
                string description)
        {
            return new SpInfo(
                    catalogName,
                    schemaName,
                    procedureName,
                    procedureType,
                    isHidden,
                    description,
                    baseInfo._extraInfo);
        }

        /// <summary>
        /// Keeps all fields of baseInfo and merges extraInfo into its list in place, so baseInfo
        /// also sees the added or replaced entries. A key matching a stored name ignoring case
        /// replaces that value instead of adding a second pair.
        /// </summary>
        public static SpInfo CreateFrom(
                SpInfo baseInfo,
                Hashtable extraInfo)
        {
            return new SpInfo(
                    baseInfo._catalogName,
                    baseInfo._schemaName,
                    baseInfo._procedureName,
                    baseInfo._procedureType,
                    baseInfo._isHidden,
                    baseInfo._description,
                    InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
        }

        /// <summary>
        /// Gets the catalog name.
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
        /// Gets the procedure name.
        /// </summary>
        public string GetProcedureName()
        {
            return _procedureName;
        }

        /// <summary>
        /// Gets the procedure type.
        /// </summary>
        public string GetProcedureType()
        {
            return _procedureType;
        }

        /// <summary>
        /// Gets the flag that indicates whether the procedure is hidden.
        /// </summary>
        public bool GetIsHidden()
        {
            return _isHidden;
        }

        /// <summary>
        /// Gets a description of the procedure, null if description isn't available.
        /// </summary>
        public string GetDescription()
        {
            return _description;
        }

        public string GetExtraInfo(string infoName)
        {
            // For a list holding OTHER:Owner, asking for Owner finds that entry when no plain
            // Owner exists.
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        /// <summary>
        /// Names come back in stored order, one per name and value pair.
        /// </summary>
        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }

        /// <summary>
        /// Copies every field but shares the extra info list object with this instance.
        /// </summary>
        public SpInfo Clone()
        {
            return new SpInfo(
                    _catalogName,
                    _schemaName,
                    _procedureName,
                    _procedureType,
                    _isHidden,
                    _description,
                    _extraInfo);
        }
    }
}
