using System.Runtime.Serialization;

#nullable enable

namespace MyDatabase.Interface {

	/// <summary>
	/// DTO Utilisé dans Scénario
	/// </summary>
	[
		DataContract(
		Name = "MetaTable",
		Namespace = "TelbeZa.DataContract"
	)
	]
	public readonly struct MetaTable {

		[DataMember(Name = "Name")]
		private readonly string _nom;

		[DataMember(Name = "Schema")]
		private readonly string _schema;

		public MetaTable(string nom, string schema) {
			this._nom = nom;
			this._schema = schema;
		}

		/// <summary>
		/// Label de description
		/// </summary>
		public string Nom => _nom;

		/// <summary>
		/// Label de description
		/// </summary>
		public string Schema => _schema;

		public string GetNomComplet() {
			// Schema prefixed with a dot only when non-empty: ("T","dbo") gives "dbo.T", ("T","")
			// gives "T".
			return (string.IsNullOrEmpty(Schema) ? string.Empty : Schema + '.') + Nom;
		}
	}
}
