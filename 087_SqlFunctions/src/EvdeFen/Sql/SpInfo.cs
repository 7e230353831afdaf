/*
 * Describes a stored procedure by catalog, schema, name, type, description and hidden flag, plus
 * extra named values looked up through InfoUtilities. Fields are readonly, so changes go through
 * CreateFrom. One overload replaces every named field while keeping the base extra list; the other
 * keeps the fields and builds a new extra list from the base list and a hashtable. Clone passes
 * the same extra list reference along.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {
	public sealed partial class SpInfo : IExtraInfo
	{
		private readonly string _catalogName;
		private readonly string _schemaName;
		private readonly string _procedureName;
		private readonly string _procedureType;
		private readonly string _description;
		private readonly bool _isHidden;
		private readonly IList<string> _extraInfo;


		/// <summary>
		/// Marks the procedure not hidden; description comes before extraInfo here but after
		/// isHidden in the seven-argument constructor.
		/// </summary>
		public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, string description, IList<string> extraInfo) : this(catalogName, schemaName, procedureName, procedureType, false, description, extraInfo)
		{
		}


		public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description, IList<string> extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_procedureName = procedureName;
			_procedureType = procedureType;
			_isHidden = isHidden;
			_description = description;
			_extraInfo = extraInfo;
		}

		/// <summary>
		/// baseInfo is dereferenced, so it must not be null; only its extra list is taken from it.
		/// </summary>
		public static SpInfo CreateFrom(SpInfo baseInfo, string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description)
		{
			return new SpInfo(catalogName, schemaName, procedureName, procedureType, isHidden, description, baseInfo._extraInfo);
		}


		public static SpInfo CreateFrom(SpInfo baseInfo, Hashtable extraInfo)
		{
			return new SpInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._procedureType, baseInfo._isHidden, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}


		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetSchemaName()
		{
			return _schemaName;
		}


		public string GetProcedureName()
		{
			return _procedureName;
		}


		public string GetProcedureType()
		{
			return _procedureType;
		}


		public bool GetIsHidden()
		{
			return _isHidden;
		}

		public string GetDescription()
		{
			return _description;
		}


		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}


		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}


		public SpInfo Clone()
		{
			return new SpInfo(_catalogName, _schemaName, _procedureName, _procedureType, _isHidden, _description, _extraInfo);
		}
		
	}
}
