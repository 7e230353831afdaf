using System;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Les résultats consolidés des logs des diffusions
	/// </summary>
	[DataContract(Name = "ImpactEtDependanceDetailDiffusion", Namespace = "TelbeZa.DataContract")]
	public sealed class ImpactEtDependanceDetailDiffusion
	{
		/// <summary>
		/// Nom de la diffusion
		/// </summary>
		[DataMember(Name = "DiffusionNom")]
		private readonly string _DiffusionNom;
		
		/// <summary>
		/// Id de la diffusion
		/// </summary>
		[DataMember(Name = "IdDiffusion")]
		private readonly string _IdDiffusion;

		/// <summary>
		/// Id Utilisateur expediteur
		/// </summary>
		[DataMember(Name = "UtilisateurExpediteur")]
		private AuditUtilisateur _UtilisateurExpediteur;

		/// <summary>
		/// Id Utilisateur destinataire
		/// </summary>
		[DataMember(Name = "UtilisateurDestinataire")]
		private readonly AuditUtilisateur _UtilisateurDestinataire;
        /// <summary>
        /// Nombre d'expedition
        /// </summary>
        [DataMember(Name = "NombreExpedition")]
        private readonly int _NombreExpedition;

		/// <summary>
		/// Date de la dernière utilisation 
		/// </summary>
		[DataMember(Name = "DateDerniereUtilisation")]
		private readonly DateTime _DateDerniereUtilisation;

		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="diffusionNom"></param>
		/// <param name="idDiffusion"></param>
		/// <param name="utilisateurExpediteur"></param>
		/// <param name="utilisateurDestinataire"></param>
		/// <param name="nombreExpedition"></param>
		/// <param name="dateDerniereUtilisation"></param>
		public ImpactEtDependanceDetailDiffusion(string diffusionNom, string idDiffusion, AuditUtilisateur utilisateurExpediteur, AuditUtilisateur utilisateurDestinataire, int nombreExpedition, DateTime dateDerniereUtilisation)
		{
			_DiffusionNom = diffusionNom;
			_IdDiffusion = idDiffusion;
            // This goes through the private setter. The sender is the only field that is not
            // readonly, because SetExpediteur can replace it later.
            this.UtilisateurExpediteur = utilisateurExpediteur;
			_UtilisateurDestinataire = utilisateurDestinataire;
            _NombreExpedition = nombreExpedition;
			_DateDerniereUtilisation = dateDerniereUtilisation;
		}

		/// <summary>
		/// Constructeur à partir d'un log.
		/// </summary>
		public ImpactEtDependanceDetailDiffusion(DetailedFieldLogsDTO dernierLogChamp, int nombreExpedition, DetailedDistributionLogsDTO logDiffusion)
		{
			_DiffusionNom = dernierLogChamp.DistributionName;
			_IdDiffusion = dernierLogChamp.DistributionId;
			// The recipient is built from the field log. The sender stays null until SetExpediteur
			// is called.
			_UtilisateurDestinataire = new AuditUtilisateur(dernierLogChamp);
            _NombreExpedition = nombreExpedition;
			_DateDerniereUtilisation = dernierLogChamp.DatetimeLog;
		}
		/// <summary>
		/// Nom de la diffusion
		/// </summary>
		public string DiffusionNom { get { return _DiffusionNom; } }

		/// <summary>
		/// Id de la diffusion
		/// </summary>
		public string IdDiffusion { get { return _IdDiffusion; } }

        /// <summary>
        /// Utilisateur expediteur de la diffusion!
        /// </summary>
        public AuditUtilisateur UtilisateurExpediteur
        {
            get { return _UtilisateurExpediteur; }
            private set { _UtilisateurExpediteur = value; }
        }

        /// <summary>
        /// Ajouter un expediteur!
        /// </summary>
		public void SetExpediteur(AuditUtilisateur expediteur)
		{
			this.UtilisateurExpediteur = expediteur;
        }

        /// <summary>
        /// Utilisateur destinataire 
        /// </summary>
        public AuditUtilisateur UtilisateurDestinataire { get { return _UtilisateurDestinataire; } }

        /// <summary>
        /// Nombre d'expedition
        /// </summary>
        public int NombreExpedition { get { return _NombreExpedition; } }

        /// <summary>
        /// Date de la dernière utilisation 
        /// </summary>
        public DateTime DateDerniereUtilisation { get { return _DateDerniereUtilisation; } }
	}
}
