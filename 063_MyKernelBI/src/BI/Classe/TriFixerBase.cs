using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	///  Classe de base pour les classes sur le tri fixé.
	/// </summary>
	[ClasseAutomatized(Cle = "FixedSortBase")]
	public abstract class TriFixerBase : ITriBase, ITriFixerBase
	{
		/// <summary>
		/// There is no ValeurTriPersonnalise storage here; subclasses supply
		/// ValeursTriPersonnalise.
		/// </summary>
		private bool _IsAfficherSansValeur;

		/// <summary>
		/// Indique si le tri fixé s'applique sur la zone
		/// </summary>
		[ProprieteAutomatized(Cle = "IsFixedOnArea",
				CleGray = "IsFixerSurZone",
				ValeurParDefaut = false
			)]
		private bool isFixedOnArea;


		/// <summary>
		/// Indique si l'affichage des valeurs sans valeur est activé pour la visualisation
		/// <para>ex: tri fixé dû à un filtre de type fix</para>
		/// </summary>
		[ProprieteAutomatized(Cle = "IsShowWithoutValue",
				CleGray = "IsAffEleSsValeur",
				ValeurParDefaut = false
			)]
		public bool IsAfficherSansValeur
		{
			get { return this._IsAfficherSansValeur; }
			set { this._IsAfficherSansValeur = value; }
		}


		/// <summary>
		/// Valeurs du tri personnalisé
		/// </summary>
		public IReadOnlyList<string>? ValeurTriPersonnaliseReadOnly
		{
			// The mutable list of the subclass is exposed through a read-only view, not a copy.
			get { return this.ValeursTriPersonnalise; }
		}

		#region [ abstract properties ]

		/// <inheritdoc />
		public abstract List<string> ValeursTriPersonnalise { get; protected set; }

		/// <summary>
		/// Sens du tri
		/// </summary>
		public abstract EnumTri TypeTri { get; }

		#endregion

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		protected TriFixerBase() : base()
		{
			// This virtual call runs before the subclass constructor body, so overrides see fields
			// that are not yet set.
			this.Initialiser();
		}


		#region [ Abstract Methodes ]

		/// <inheritdoc />
		public abstract ICopyable CreerInstance();

		#endregion

		#region Persistance

		/// <inheritdoc />
		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resetting first means any key that is missing loads as false, not as the earlier
			// value.
			this.Initialiser();
			RetourAvecListErreur ret = new RetourAvecListErreur();
			// The first name given is the one that Enregistrer writes; the second is also accepted
			// when reading.
			this.IsAfficherSansValeur = groupe.GetProprieteAndRemove<bool>("AffEleSsValeur", "IsAfficherSansValeur", false, null);
			this.isFixedOnArea = groupe.GetProprieteAndRemove<bool>("IsFixerSurZone", "IsFixedOnArea", false, null);

			return ret;
		}

		/// <inheritdoc />
		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The keys written here must match the first names read in Charger.
			groupe.AjouterValeur<bool>(this.IsAfficherSansValeur, "AffEleSsValeur", false);
			groupe.AjouterValeur<bool>(this.isFixedOnArea, "IsFixerSurZone", false);
		}

		#endregion

		#region [ interface ICopyable ]
		/// <inheritdoc />
		public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any TriFixerBase is accepted here, so subclasses check their own exact type after
			// this base copy.
			if (elementACopier is not TriFixerBase autre)
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}
			this.IsAfficherSansValeur = autre.IsAfficherSansValeur;
			this.isFixedOnArea = autre.isFixedOnArea;
		}
		#endregion

		#region [ Méthodes virtuelles ]

		/// <inheritdoc />
		protected virtual void Initialiser()
		{
			this.IsAfficherSansValeur = false;
			this.isFixedOnArea = false;
		}

		#endregion

		#region [ Identifiant ]

		/// <summary>
		/// clé de la structure
		/// </summary>
		public virtual string SortKey => "FixedSort";
		#endregion
	}
}
