/*
 * Describes a catalog and schema plus a list of extra named values read through InfoUtilities. New
 * instances come from CreateFrom, which either swaps the names while keeping the base extra list,
 * or keeps the names and builds a new extra list from the base list and a hashtable.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {
	public sealed class SchemaInfo : IExtraInfo
	{
		public readonly string _catalogName;
		public readonly string _schemaName;
		public readonly IList<string> _extraInfo;


		public SchemaInfo(string catalogName, string schemaName, IList<string> extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_extraInfo = extraInfo;
		}


		public static SchemaInfo CreateFrom(SchemaInfo baseInfo, string catalogName, string schemaName)
		{
			return new SchemaInfo(catalogName, schemaName, baseInfo._extraInfo);
		}


		public static SchemaInfo CreateFrom(SchemaInfo baseInfo, Hashtable extraInfo)
		{
			return new SchemaInfo(baseInfo._catalogName, baseInfo._schemaName, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}


		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetSchemaName()
		{
			return _schemaName;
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
		/// The extra list is shared by reference with the clone.
		/// </summary>
		public SchemaInfo Clone()
		{
			return new SchemaInfo(_catalogName, _schemaName, _extraInfo);
		}
	}
}
