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
	/// Sert à trier aucune colonne.
	/// </summary>
	[ClasseAutomatized(Cle = "NoneSort")]
	public sealed class TriAucun : ITriBase
	{
		#region [ Constructeurs ]
		/// <inheritdoc />
		public TriAucun()
		{
			// The class holds no state, so its initialisation and persistence do nothing and every
			// instance behaves the same.
			this.Initialiser();
		}
		#endregion

		#region [ Implémentation de ITriBase ]

		/// <summary>
		/// Sens du tri
		/// </summary>
		public EnumTri TypeTri { get { return EnumTri.Aucun; } }




		/// <summary>
		/// Indique si l'affichage des valeurs sans valeur est activé pour la visualisation
		/// </summary>
		public bool IsAfficherSansValeur { get { return false; } }

		/// <summary>
		/// Valeurs du tri personnalisé
		/// </summary>
		public IReadOnlyList<string>? ValeurTriPersonnaliseReadOnly
		{
			// A "none" sort has neither a custom order nor values without a value to show.
			get { return null; }
		}

		#endregion

		#region [ Implémentation de ICopyable ]

		/// <inheritdoc />
		public ICopyable CreerInstance()
		{
			return new TriAucun();
		}
		#endregion

		#region [ IPersistant ]

		/// <inheritdoc />
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Nothing is read from the group, so any keys it holds are left in place.
			this.Initialiser();
			return new RetourAvecListErreur();
		}

		/// <inheritdoc />
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
		}
		#endregion

		#region [ ICopyable ]

		/// <inheritdoc />
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
		}
		#endregion

		#region [ Méthodes ]
		private void Initialiser()
		{
		}
		#endregion

		#region [ Identifiant ]

		/// <summary>
		/// clé de la structure
		/// </summary>
		public string SortKey => "NoneSort";
		#endregion
	}


}
