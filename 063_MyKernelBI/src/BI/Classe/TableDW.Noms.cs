using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Membres de la table datawarehouse que Modele appelle sous d'autres noms que ceux de TableDW.cs.
	/// </summary>
	public sealed partial class TableDW
	{
		private Modele mModeleSource;

		/// <summary>Identifiant du modèle source (IdModele).</summary>
		public string ModeleId
		{
			get => mIdModele;
			set => mIdModele = value;
		}

		/// <summary>Modèle source de la table (ModeleSource).</summary>
		public Modele ModeleDW => mModeleSource;

		/// <summary>Modèle source de la table (ModeleSource).</summary>
		public Modele Modele => mModeleSource;

		/// <summary>Identifiant de la table, enregistré sous ce nom avec la date du dernier ETL réussi.</summary>
		public string OwnerIdBis => Identifiant;

		/// <summary>Aucun ETL n'a encore réussi pour cette table.</summary>
		public bool IsAEtlJamaisEffectue => DateDernierETLOk == null;

		/// <summary>Nom du fichier des champs qualité de la table, enregistré par le modèle.</summary>
		public string ChampQualitesNomFichier { get; set; } = string.Empty;
	}
}
