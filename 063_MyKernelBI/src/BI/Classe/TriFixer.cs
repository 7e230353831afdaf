/*
 * Represents a sort on a fixed list of custom values, reported as EnumTri.FixerValeur with the key
 * FixedSort. Charger runs the base load first, and through the overridden Initialiser that gives a
 * fresh list. It then fills the list from PersonnalizedValues and lets PostCharger read the older
 * PersonalizedValue key. Enregistrer writes only PersonnalizedValues, so values loaded from the
 * older key are saved back under the newer one.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	///  Sert à trier colonne de type fixé
	/// </summary>
	[ClasseAutomatized(Cle = "FixedSort", HasPostCharger = true)]
	public sealed class TriFixer : TriFixerBase
	{
		#region [ Constructeur ]


		/// <inheritdoc />
		public TriFixer() : base()
		{
			// The base constructor has already called the overridden Initialiser, which set a
			// list, and this line replaces it with another empty one.
			this.ValeursTriPersonnalise = new System.Collections.Generic.List<string>();
		}


		#endregion

		#region [ Méthodes ]

		private System.Collections.Generic.List<string> GetListValue(string texte)
		{
			// The current list is emptied before the caller swaps in the returned one, so any
			// other holder of the old list sees it cleared.
			this.ValeursTriPersonnalise.Clear();
			var lst = new StringList
			{
				DelimitedText = texte
			};
			return lst;
		}
		#endregion

		#region [ Propriétés ]

		/// <summary>
		/// Récupérer les valeurs fixé
		/// </summary>		
		[ProprieteAutomatized(Cle = "PersonnalizedValues",
			TypeDeCopie = MyKernel.BI.Attribut.EnumCasDeCopie.ListeDeTypeDeBase,
			ValeurParDefaut = null
		)]
		public override System.Collections.Generic.List<string> ValeursTriPersonnalise { get; protected set; }


		/// <summary>
		/// Sens du tri
		/// </summary>
		public override EnumTri TypeTri
		{
			get { return EnumTri.FixerValeur; }
		}
		#endregion

		#region [ Implémentation virtuelle ]


		private RetourAvecListErreur PostCharger(GroupePersistantDico groupe)
		{				
			// PersonalizedValue, with one n, is a separate key from PersonnalizedValues; it is
			// read only here and never written.
			if (groupe.Contains("PersonalizedValue") == true)
			{
				MyPersistance.FW.Persistance.Classe.ProprieteString? tmpValPersoOLD  = groupe["PersonalizedValue"] as MyPersistance.FW.Persistance.Classe.ProprieteString;
				if (tmpValPersoOLD != null)
				{
					// A single string value is split through StringList.DelimitedText and replaces
					// the list. Otherwise the key is read as a list and its items are added after
					// those already loaded.
					this.ValeursTriPersonnalise = this.GetListValue(tmpValPersoOLD.Valeur);
				}
				else
				{
					groupe.FillIListAndRemove(this.ValeursTriPersonnalise, "PersonalizedValue");
				}
				// The key is removed in both cases so it does not stay in the group after loading.
				groupe.Remove("PersonalizedValue");
			}
		
			return new RetourAvecListErreur();
		}
		#endregion

		#region [ Implémentation de  ICopyable ]

		/// <inheritdoc />
		public override ICopyable CreerInstance()
		{
			return new TriFixer();
		}
		#endregion

		#region [ Persistance ]

		/// <inheritdoc />
		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			RetourAvecListErreur ret = new RetourAvecListErreur();

			RetourAvecListErreur b = base.Charger(groupe, args, isChargerDepuisGray);

			if (!b.IsOperationReussie)
			{
				return b;
			}

			// The list is filled before PostCharger runs, so items from the older key either
			// follow these or, for a single string, replace them.
			groupe.FillIListAndRemove(this.ValeursTriPersonnalise, "PersonnalizedValues", null);

			RetourAvecListErreur g = this.PostCharger(groupe);
			if (!g.IsOperationReussie)
			{
				ret.AddRange(g);
			}
			return ret;
		}


		/// <inheritdoc />
		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			base.Enregistrer(groupe, args);

			groupe.AjouterFromIList(this.ValeursTriPersonnalise, "PersonnalizedValues");
		}

		#endregion

		#region [ ICopyable ]

		/// <inheritdoc />
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);

			if (!(elementACopier is TriFixer autre))
			{
				throw new InterneException("Tentative de copier un objet " + elementACopier.GetType() + " dans un objet " + this.GetType());
			}

			// The copy gets a new list, so later changes to either object's values do not reach
			// the other.
			this.ValeursTriPersonnalise = new System.Collections.Generic.List<string>(autre.ValeursTriPersonnalise);
		}
		#endregion

		#region [ Implémentation virtuelle ]

		/// <inheritdoc />
		protected override void Initialiser()
		{
			base.Initialiser();
			this.ValeursTriPersonnalise = new System.Collections.Generic.List<string>();
		}
		#endregion

		#region [ Identifiant ]

		/// <summary>
		/// clé de la structure
		/// </summary>
		public override string SortKey => "FixedSort";
		#endregion
	}
}
