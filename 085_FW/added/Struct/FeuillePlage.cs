namespace MyTableur.FW.FW.Struct
{
	/// <summary>
	/// Plage (adresse ou zone nommée) sur une feuille, ou la feuille entière.
	/// </summary>
	public readonly partial struct FeuillePlage
	{
		private readonly bool _isConserverType;

		public FeuillePlage(string feuille, string plage, bool isZoneNommed = false, bool isFeuilleEntiere = false, bool isConserverType = false)
		{
			Feuille = feuille;
			Plage = plage;
			IsZoneNommed = isZoneNommed;
			IsFeuilleEntiere = isFeuilleEntiere;
			_isConserverType = isConserverType;
		}

		public string Feuille { get; }

		public string Plage { get; }

		public bool IsZoneNommed { get; }

		public bool IsFeuilleEntiere { get; }

		/// <summary>
		/// Vrai quand la lecture garde le type des valeurs au lieu de leur texte.
		/// </summary>
		public bool IsConserverType() => _isConserverType;
	}
}
