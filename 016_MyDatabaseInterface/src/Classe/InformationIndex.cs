/*
 * Immutable pair of a field name and an index name, stored exactly as passed, with no validation.
 */
#nullable enable

namespace MyDatabase.Interface.Classe {
	public readonly struct InformationIndex {

		private readonly string _nomChamp;
		private readonly string _nomIndex;

		public InformationIndex(string nomChamp, string nomIndex) {
			_nomChamp = nomChamp;
			_nomIndex = nomIndex;
		}

		public string NomChamp => _nomChamp;
		public string NomIndex => _nomIndex;
	}
}
