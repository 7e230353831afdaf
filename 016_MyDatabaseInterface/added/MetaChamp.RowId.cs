using System.Runtime.Serialization;
using MyDatabase.Interface.MyEnum;

namespace MyDatabase.Interface {

	/// <summary>
	/// The row-id entry that a REST source adds to a table's fields: no real field, it carries the table's REST
	/// description (RSD) as its description, which the model keeps apart from the fields.
	/// </summary>
	public readonly partial struct MetaChamp {

		[DataMember(Name = "IsRowId")]
		private readonly bool _isRowId;

		public MetaChamp(string nom, string description, EnumChampDatabase type, bool isBlob, int taille, bool isIndex, bool isPrimaryKey, string? formuleSQL, bool isRowId)
			: this(nom, description, type, isBlob, taille, isIndex, isPrimaryKey, formuleSQL) {
			this._isRowId = isRowId;
		}

		public bool IsRowId => _isRowId;
	}
}
