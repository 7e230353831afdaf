/*
 * Immutable description of a table field, made for DataContract serialization under the contract
 * name MetaField. The serialized element names come from the DataMember attributes on the private
 * fields, not from the C# field or property names. Changing a Name string therefore changes the
 * serialized format, but renaming a field does not.
 */
using System.Runtime.Serialization;
using MyDatabase.Interface.MyEnum;

#nullable enable

namespace MyDatabase.Interface {

	/// <summary>
	/// DTO Utilisé dans Scénario
	/// </summary>
	[ 
		DataContract(
		Name = "MetaField",
		Namespace = "TelbeZa.DataContract"
	)
	]
	public readonly partial struct MetaChamp {

		/// <summary>
		/// The serialized member names are English, except FormuleSQL, which keeps its own name.
		/// </summary>
		[DataMember(Name = "Name")]
		private readonly string _nom;

		[DataMember(Name = "Description")]
		private readonly string _description;

		[DataMember(Name = "Type")]
		private readonly EnumChampDatabase _type;

		[DataMember(Name = "Size")]
		private readonly int _taille;

		[DataMember(Name = "IsIndex")]
		private readonly bool _isIndex;

		[DataMember(Name = "IsPrimaryKey")]
		private readonly bool _isPrimaryKey;

		[DataMember(Name = "IsBlob")]
		private readonly bool _isBlob;


		/// <summary>
		/// Null when the constructor's optional formuleSQL argument is left out.
		/// </summary>
		[DataMember(Name = "FormuleSQL")]
		private readonly string? _formuleSQL;


		/// <summary>
		/// The parameter order differs from the field order, with isBlob before taille, so
		/// positional callers must pass the blob flag third after the type.
		/// </summary>
		public MetaChamp(string nom, string description, EnumChampDatabase type, bool isBlob, int taille, bool isIndex, bool isPrimaryKey, string? formuleSQL = null) {
			this._nom = nom;
			this._description = description;
			this._type = type;
			this._isBlob = isBlob;
			this._taille = taille;
			this._isIndex = isIndex;
			this._isPrimaryKey = isPrimaryKey;
			this._formuleSQL = formuleSQL;
		}

		/// <summary>
		/// Label de description
		/// </summary>
		public string Nom => _nom;

		/// <summary>
		/// Description du champ
		/// </summary>
		public string Description => _description;

		/// <summary>
		/// Type Recordset Cobol
		/// </summary>
		public EnumChampDatabase Type => _type;

		/// <summary>
		/// Taille du champ recordset
		/// </summary>
		public int Taille => _taille;

		public bool IsIndex => _isIndex;

		public bool IsPrimaryKey => _isPrimaryKey;

		public bool IsBlob => _isBlob;

		public string? FormuleSQL => _formuleSQL;

	}
}
