using EvdeFen.Sql;
using EvdeFen.Sql.Core.Type;
using EvdeFen.Sql.Core.IO;
using EvdeFen.Sql.Core.Collection;
using System.IO;

namespace SqlFunctions
{
	/// <summary>A class to hold rowset location information for a virtual database server.</summary>
	internal class SchemaLocation
	{
		public string FileName;

		public string Directory;

		public string FilePath;

		public string Content;

		public int SourceKind;
	}
}
