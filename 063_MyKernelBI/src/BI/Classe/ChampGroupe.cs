using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using GalroVik.FW.Helper;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Champ de groupe
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}")]
    [ClasseAutomatized(Cle = "GroupField", HasPostEnregistrer = true, HasPostCopy = true, HasPostCharger = true)]
    public sealed partial class ChampGroupe : ChampBase, IMyGroupe<ChampBase, ChampGroupe, List<ChampBase>>, IMyGroupe, IReadOnlyCollection<ChampBase>
    {
        #region Attributs

        private List<ChampBase> listeChamps;
        /// <summary>
        /// Champs inclus dans le groupe
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCopy = "copyArgs.IsAvecChamp")]
        public List<ChampBase> Liste { get { return listeChamps; } private set { listeChamps = value; } }
        IList IMyGroupe.Liste => Liste;

				#endregion

				#region Properties



				/// <summary>
				/// Indentifiant par défaut des dossiers
				/// </summary>
				public static string IdentifiantParDefaut
				{
					get
					{
						return MyTranslation.FW.Traduction.rs_Groupe.ToUpper();
					}
		}
			/// <summary>
			/// Nom par défaut des dossiers
			/// </summary>
			public static string NomParDefaut
			{
				get
				{
					return MyTranslation.FW.Traduction.rs_Dossier;
				}
			}



			private bool _isOuvert;
			/// <summary>
			/// Indique si le groupe est ouvert
			/// </summary>
			[ProprieteAutomatized(IsPersistant = false, Cle = "", ValeurParDefaut = false)]
			public bool IsOuvert { get { return _isOuvert; } set { _isOuvert = value; } }
			#endregion
			#region Constructeurs

			private ChampGroupe()
			{
			}

			internal ChampGroupe(IChampOwner owner)
			{
				ChangeOwner(owner, false);
			}

			public ChampGroupe(string id, string nom, ChampGroupe parent, IChampOwner owner) : base(id, nom, parent, owner)
			{
			}

			#endregion
			#region Interface

			/// <summary>
			/// Enumérer les champs
			/// </summary>
			/// <returns></returns>
			public IEnumerable<ChampBase> Enumerer()
			{
				// Flattens nested groups depth first and yields only leaf fields, never groups.
				foreach (ChampBase champBase in Liste)
				{
					if (champBase.IsGroupe)
					{
						ChampGroupe champGroupe = (ChampGroupe)champBase;
						foreach (ChampBase c in champGroupe.Enumerer())
						{
							yield return c;
						}
					}
					else
					{
						yield return champBase;
					}
				}
			}

			#region IReadOnlyCollection<ChampBase>

			/// <summary>
			/// Retourne l'énumérateur
			/// </summary>
			/// <returns></returns>
			public IEnumerator<ChampBase> GetEnumerator()
			{
				// Unlike Enumerer, this returns only the direct children, groups included.
				return Liste.GetEnumerator();
			}

			/// <summary>
			/// Retourne l'énumérateur
			/// </summary>
			/// <returns></returns>
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			#endregion

			/// <summary>
			/// Synchronise les champs avec la source
			/// </summary>
			public override void Synchroniser(ICopyable elementACopier, IEqualityComparer<ChampBase> action, CopyArgs copyArgs, bool isCopierIdentifiantAjout)
			{
				// The direct cast throws if the source is not a ChampGroupe.
				ChampGroupe champ = (ChampGroupe)elementACopier;
				Cloneur.SynchroniseList(Liste, champ.Liste, action, copyArgs, isCopierIdentifiantAjout);

				// Children are synchronised first; the following copy passes false flags so that
				// the children just synchronised are not copied a second time.
				Copy(elementACopier, new CopyArgs(copyArgs.IsAvecIdentifiant, false, false));
			}


			/// <summary>
			/// Enregistre le type de groupe
			/// </summary>
			private void EnregistrerOuverture(GroupePersistantDico groupe)
			{
				//Rétrocompatibilité: Il faut forcer pour que les bases le comprennent bien
				groupe.AjouterValeur(true, StringCatalog.arw(-2049172851));
			}

			#region Configuration()


			/// <summary>
			/// Setter le groupe en "méthode" parent
			/// </summary>
			private void MettreAJourParents()
			{
				foreach (ChampBase champ in Liste)
				{
					champ.Parent = this;
				}
			}

			#endregion

			#region Champs de traduction


			/// <summary>
			/// Assigne l'identifiant depuis le nom si c'est un import v1
			/// </summary>
			/// <param name="groupe"></param>
			private RetourAvecListErreur ChargerNomGroupe(GroupePersistantDico groupe)
			{
				//Atypique: il peut y avoir des identifiants vide dans la base
				//Il faut donc assigner l'identifiant ici si il est vide, sinon on peut avoir des problème
				if (String.IsNullOrEmpty(Identifiant))
				{
					((IIdentifiableModifiable)this).SetIdentifiant(groupe.GetProprieteAndRemove(StringCatalog.arw(-2049171477), StringCatalog.arw(-2049171563), String.Empty, null));
				}
				return new RetourAvecListErreur();
			}

			#endregion

			#endregion
			#region Implémentation

			#region Propriétés

			/// <summary>
			/// Nombre de champs dans le groupe
			/// </summary>
			public int Count
			{
				get
				{
					return Liste.Count;
				}
			}

			/// <summary>
			/// Indique si le champ est un groupe
			/// </summary>
			public override bool IsGroupe => true;
			#endregion

			#region Configuration()

			#region Initialisation

			/// <summary>
			/// Crée une instance du champ
			/// </summary>
			/// <returns></returns>
			public override ICopyable CreerInstance()
			{
				return new ChampGroupe();
			}
			#endregion
		

			#region Lecture et écriture

			/// <summary>
			/// Charge un groupe depuis une sauvegarde
			/// </summary>
			/// <param name="groupe"></param>
			public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
			{
				RetourAvecListErreur rExn = new RetourAvecListErreur();
				RetourAvecListErreur rExnCharger = base.Charger(groupe, args, isChargerDepuisGray);
				if (!rExnCharger.IsOperationReussie)
				{
					return rExnCharger;
				}

				RetourAvecListErreur rExnControleCharger = ChargerNomGroupe(groupe);
				if (!rExnControleCharger.IsOperationReussie)
				{
					rExn.AddRange(rExnControleCharger);
				}

				return rExn;
			}

			/// <summary>
			/// Sauvgarde le champ
			/// </summary>
			/// <param name="groupe"></param>
			public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
			{
				base.Enregistrer(groupe, args);
				EnregistrerOuverture(groupe);
			}

			/// <summary>
			/// Copie un objet ICopyable dans au sein de la classe
			/// </summary>
			/// <param name="elementACopier"></param>
			public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
			{
				base.Copy(elementACopier, copyArgs);

				ChampGroupe champ = elementACopier as ChampGroupe;
				if (champ == null)
				{
					throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
				}

				// When children are not copied, the existing children are kept, and
				// MettreAJourParents still repoints them to this group.
				if (copyArgs.IsAvecChamp)
				{
					Cloneur.CopyList(Liste, champ.Liste, copyArgs);
				}
				IsOuvert = champ.IsOuvert;
				// Needed because the base copy leaves the children pointing at the source's parent
				// structure.
				MettreAJourParents();
			}
			#endregion

			#region Initialisation

			protected override void Initialiser()
			{
				base.Initialiser();
				Liste = new List<ChampBase>();
				IsOuvert = false;
			}
			#endregion

			/// <summary>
			/// Retourne la clef du champ
			/// </summary>
			public override string Cle => StringCatalog.arw(-2049172532);
			#endregion

			#endregion
}
}
