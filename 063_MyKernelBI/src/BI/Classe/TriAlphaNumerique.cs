using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Classe contenant les attributs communs au tri alphabétique ou numérique.
	/// </summary>
	[ClasseAutomatized(Cle = "AlphaSort")]
	public class TriAlphaNumerique : ITriBase
	{
		#region [ Variables d'instance ]

		/// <summary>
		/// The direction is neither saved nor reset by the automatic handling, so it is kept only
		/// by the constructor and Copy.
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
		protected EnumTri _TypeTriAlphaNumerique;

		#endregion

		#region [ Constructeurs ]
		/// <summary>
		/// Constructeur serialisation
		/// </summary>
		protected TriAlphaNumerique() : this(EnumTri.Croissant) { }

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		/// <param name="tri"></param>
		public TriAlphaNumerique(EnumTri tri)
		{
			this.Initialiser();
			// The direction is set after Initialiser so that a subclass override cannot overwrite
			// it.
			this._TypeTriAlphaNumerique = tri;
		}


		#endregion

		#region [ Implémentation de  ITriBase ]

		/// <summary>
		/// Sens du tri
		/// </summary>
		public EnumTri TypeTri
		{
			// Read-only: once built, only Copy can change the direction.
			get { return this._TypeTriAlphaNumerique; }
		}


		/// <summary>
		/// Indique si l'affichage des valeurs sans valeur est activé pour la visualisation
		/// <para>ex: tri fixé due à un filtre de type fix</para>
		/// </summary>
		public bool IsAfficherSansValeur { get { return false; } }


		/// <summary>
		/// Valeurs du tri personnalisé
		/// </summary>
		public IReadOnlyList<string>? ValeurTriPersonnaliseReadOnly
		{
			// An alphanumeric sort never has a custom value order.
			get { return null; }
		}

		#endregion

		#region [ Implémentation de  ICopyable ]

		/// <inheritdoc />
		public virtual ICopyable CreerInstance()
		{
			// This returns a base instance even from a subclass unless that subclass overrides it.
			return new TriAlphaNumerique();
		}
		#endregion

		#region [ Implémentation de la persistance ]

		/// <inheritdoc />
		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{

			// Loading restores nothing about the direction, because it is not persisted, so the
			// direction set in the constructor is kept.
			this.Initialiser();
			return new RetourAvecListErreur();
		}

		/// <inheritdoc />
		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
		}
		#endregion

		#region [ Implémentation virtuelle ]

		/// <inheritdoc />
		public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any TriAlphaNumerique or subclass is accepted as the source, but only the direction
			// is copied.
			if (!(elementACopier is TriAlphaNumerique autre))
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}

			this._TypeTriAlphaNumerique = autre._TypeTriAlphaNumerique;
		}

		/// <summary>
		/// Methode appelée au niveau du constructeur réservée pour une classe fille
		/// </summary>
		protected virtual void Initialiser() { }

		#endregion

		#region [ Identifiant ]

		/// <summary>
		/// clé de la structure
		/// </summary>
		public virtual string SortKey => "Sort";
		#endregion
	}
}
