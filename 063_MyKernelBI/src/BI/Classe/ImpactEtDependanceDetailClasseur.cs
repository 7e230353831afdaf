using System;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Les résultats consolidés des logs des classeurs
	/// </summary>
	[DataContract(Name = "ImpactEtDependanceDetailClasseur", Namespace = "TelbeZa.DataContract")]
	public sealed class ImpactEtDependanceDetailClasseur
	{
		/// <summary>
		/// Chemin complet du classeur
		/// </summary>
		[DataMember(Name = "ClasseurCheminComplet")]
        private readonly string _ClasseurCheminComplet;

		/// <summary>
		/// Nom du classeur
		/// </summary>
		[DataMember(Name = "ClasseurNom")]
		private readonly string _ClasseurNom;
		
		/// <summary>
		/// Utilisateur
		/// </summary>
		[DataMember(Name = "Utilisateur")]
		private readonly AuditUtilisateur _Utilisateur;

		/// <summary>
		/// Nombre d'utilisations
		/// </summary>
		[DataMember(Name = "NombreUtilisation")]
		private readonly int _NombreUtilisation;

		/// <summary>
		/// Date de la dernière utilisation 
		/// </summary>
		[DataMember(Name = "DateDerniereUtilisation")]
		private readonly DateTime _DateDerniereUtilisation;

		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="classeurCheminComplet"></param>
		/// <param name="classeurNom"></param>
		/// <param name="utilisateur"></param>
		/// <param name="nombreUtilisation"></param>
		/// <param name="dateDerniereUtilisation"></param>
		public ImpactEtDependanceDetailClasseur(string classeurCheminComplet, string classeurNom, AuditUtilisateur utilisateur, int nombreUtilisation, DateTime dateDerniereUtilisation)
		{
			_ClasseurCheminComplet = classeurCheminComplet;
			_ClasseurNom = classeurNom;
			_Utilisateur = utilisateur;
			_NombreUtilisation = nombreUtilisation;
			_DateDerniereUtilisation = dateDerniereUtilisation;
		}

		/// <summary>
		/// Constructeur depuis un log
		/// </summary>
		public ImpactEtDependanceDetailClasseur(DetailedFieldLogsDTO dernierLogChamp, AuditUtilisateur utilisateur, int nombreUtilisation)
		{
            // The full path is machine, folder and file joined by backslashes. For example, SRV,
            // Rapports and Ventes.xlsx give "SRV\Rapports\Ventes.xlsx".
            _ClasseurCheminComplet = $"{dernierLogChamp.MachineName}\\{dernierLogChamp.WorkbookPath}\\{dernierLogChamp.WorkbookName}";
			_ClasseurNom = dernierLogChamp.WorkbookName;
			_Utilisateur = utilisateur;
			_NombreUtilisation = nombreUtilisation;
			// The date of the last use comes from the log passed in, so the caller must pass the
			// most recent one.
			_DateDerniereUtilisation = dernierLogChamp.DatetimeLog;
		}

        /// <summary>
        /// Chemin complet du classeur
        /// </summary>
        public string ClasseurCheminComplet { get { return _ClasseurCheminComplet; } }

        /// <summary>
        /// Nom du classeur
        /// </summary>
        public string ClasseurNom { get { return _ClasseurNom; } }

        /// <summary>
        /// Utilisateur utilisant le classeur
        /// </summary>
        public AuditUtilisateur Utilisateur { get { return _Utilisateur; } }

        /// <summary>
        /// Nombre d'utilisations
        /// </summary>
        public int NombreUtilisation { get { return _NombreUtilisation; } }

        /// <summary>
        /// Date de la dernière utilisation 
        /// </summary>
        public DateTime DateDerniereUtilisation { get { return _DateDerniereUtilisation; } }
	}
}
