namespace MyTableur.FW.FW.Struct
{
	/// <summary>
	/// Zone nommée d'un classeur ; Nom vaut "Feuille!Zone" pour une zone propre à une feuille.
	/// </summary>
	public partial struct Zone
	{
		public Zone(string nom, bool isZoneFeuille, string nomFeuille, string reference, string commentaire)
		{
			Nom = nom;
			IsZoneFeuille = isZoneFeuille;
			NomFeuille = nomFeuille;
			Reference = reference;
			Commentaire = commentaire;
		}

		public string Nom { get; set; }

		public bool IsZoneFeuille { get; }

		public string NomFeuille { get; }

		public string Reference { get; }

		public string Commentaire { get; }
	}
}
