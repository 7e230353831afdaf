using System;
using System.Collections.Generic;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Classe de base des champs dans le modèle BI
	/// </summary>
	[ClasseAutomatized(HasPreEnregistrer = true, HasPostCharger = true)]
	public abstract partial class ChampBase : IChampBase, INomTraduisible, INomModifiable, INom, IIdentifiableModifiable, IIdentifiable, IMyComposite<ChampBase, ChampGroupe, List<ChampBase>>, IMyComposite, ISynchronisable<ChampBase>, ICopyable, IHeritable, IEnregistrable
	{
		#region Methodes de classe

		/// <summary>
		/// Picks the concrete field type from a persisted group. The group test runs first, so a
		/// group entry is never built as a consolidation field even when isV5 is true.
		/// </summary>
		internal static ChampBase CreerChamp(GroupePersistantDico groupe, IChampOwner owner, bool isV5)
		{
			//Comme pour des raisons historiques on géère les groupes de champs avec une propriété bool, on 
			//est obligé de rajouter cette condition.
			bool isGroupe = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049172851), (string)null, false, null);

			// The group flag is read with GetProprieteAndRemove before this test, so it is
			// consumed from the group whichever branch is taken and cannot be read again by later
			// loading.
			if (groupe.Cle.Contains(StringCatalog.arw(-2049172802), StringComparison.OrdinalIgnoreCase) || isGroupe)
			{
				return new ChampGroupe(owner);
			}
			else if (isV5)
			{
				return new ChampConso(owner);
			}
			else
			{
				return new Champ(owner);
			}
		}

		#endregion
		#region Attributs

		private string _nom;
		/// <summary>
		/// Nom du champ
		/// </summary>
		[ProprieteAutomatized(Cle = "Name", CleGray = "Nom", ValeurParDefaut = "", IsChargerSiPropExiste = true, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(NomAvantTraduction)")]
		public string Nom { get { return _nom; } set { _nom = value; } }

		private string _nomAvantTraduction;
		/// <summary>
		/// NOm avant la traduction
		/// </summary>
		[ProprieteAutomatized(Cle = "NameOrigin", ValeurParDefaut = "", IsChargerSiPropExiste = true, ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
		[ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "", ConditionCharger = "false", ConditionEnregistrer = "args == EnumEnregistrerArgs.Persistance && !String.IsNullOrEmpty(NomAvantTraduction)")]
		public string NomAvantTraduction { get { return _nomAvantTraduction; } set { _nomAvantTraduction = value; } }

		private string _identifiant;
		/// <summary>
		/// Indentifiant du champ dans le modèle
		/// </summary>
		[ProprieteAutomatized(IsInitialiser = false, Cle = "ID", ValeurParDefaut = "", ConditionCopy = "copyArgs.IsAvecIdentifiant", IsChargerSiPropExiste = true)]
		public string Identifiant { get { return _identifiant; } private set { _identifiant = value; } }

		private Heritage _heritage;
		/// <summary>
		/// Héritage
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public Heritage Heritage { get { return _heritage; } private set { _heritage = value; } }

		private bool _isVisible;
		/// <summary>
		/// Visibilité
		/// </summary>
		[ProprieteAutomatized(Cle = "IsVisible", ValeurParDefaut = true)]
		public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }

		private ChampGroupe _parent;
		/// <summary>
		/// Parent du groupe de champ
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
		public ChampGroupe Parent { get { return _parent; } set { _parent = value; } }
		IMyGroupe IMyComposite.Parent => Parent;

		private IChampOwner _owner;
		/// <summary>
		/// Chargeur du champ
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
		public IChampOwner Owner { get { return _owner; } private set { _owner = value; } }

		/// <summary>
		/// Indique si un groupe
		/// </summary>
		public virtual bool IsGroupe { get { return false; } }

		#endregion
		#region Constructeur
		protected ChampBase()
		{
			Initialiser();
		}

		/// <summary>
		/// Chains to the parameterless constructor so that Initialiser runs before the given values
		/// are assigned, and the defaults never overwrite them.
		/// </summary>
		protected ChampBase(string id, string nom, ChampGroupe parent, IChampOwner owner) : this()
		{
			Identifiant = id;
			Nom = nom;
			Parent = parent;
			Owner = owner;
		}
		#endregion
		#region Methodes

		#region Instance

		/// <summary>
		/// Change le Owner
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="isChargerDepuisGray"></param>
		public virtual void ChangeOwner(IChampOwner owner, bool isChargerDepuisGray)
		{
			Owner = owner;
		}

		/// <summary>
		/// SetIdentifiant
		/// </summary>
		/// <param name="value"></param>
		void IIdentifiableModifiable.SetIdentifiant(string value)
		{
			Identifiant = value;
		}

		private string _idChampPrecedent;
		/// <summary>
		/// Identifiant du champ précèdent
		/// </summary>
		[ProprieteAutomatized(Cle = "PrecedentField", ValeurParDefaut = null)]
		public string IdChampPrecedent { get { return _idChampPrecedent; } set { _idChampPrecedent = value; } }

		/// <summary>
		/// Synchronise les champs avec la source
		/// </summary>
		/// <param name="elementACopier"></param>
		/// <param name="action"></param>
		public virtual void Synchroniser(ICopyable elementACopier, IEqualityComparer<ChampBase> action, CopyArgs copyArgs, bool isCopierIdentifiantAjout)
		{
			Copy(elementACopier, copyArgs);
		}
		#endregion

		#region Static

		/// <summary>
		/// Builds the composite identifier from the table identifier and the field identifier
		/// joined by a fixed separator; it is used when a field loaded from the old format belongs
		/// to a table.
		/// </summary>
		internal static string JoindreNom(string idTable, string identifiant)
		{
			return idTable + StringCatalog.arw(-2049172822) + identifiant;
		}

		/// <summary>
		/// Retourne le nom complet avec tous les parents du champ
		/// </summary>
		/// <returns></returns>
		public string GetNomComplet()
		{
			// A field with no parent is the root of its path, so its plain name is the full name;
			// otherwise the name of each parent is prepended recursively.
			if (Parent == null)
			{
				return Nom;
			}
			else
			{
				return Parent.GetNomComplet() + StringCatalog.arw(-2049172910) + Nom;
			}
		}

		#endregion

		/// <summary>
		/// Indique si le champ est dans un des héritages selçectionnés
		/// </summary>
		/// <param name="niveauAEnregistrer"></param>
		public virtual bool IsChampDestAEnregistrer(int niveauAEnregistrer)
		{
			return Heritage.IsNiveauAEnregistrer(niveauAEnregistrer);
		}

		private void InterneEnregistrerParent(GroupePersistantDico groupe)
		{
			if (Parent != null)
			{
				groupe.AjouterValeur(Parent.Identifiant, StringCatalog.arw(-2049172902));
			}
		}

		/// <summary>
		/// Vérifie que le chargement est normal
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="isChargerDepuisGray"></param>
		private RetourAvecListErreur InterneControlerCharger(GroupePersistantDico groupe, bool isChargerDepuisGray)
		{
			//On assigne l'identifiant depuis le nom si c'est un groupe V1
			if (isChargerDepuisGray)
			{
				// When the old format gives no identifier key, the current name is used as the
				// identifier instead; Nom must already be loaded before this runs.
				string mdl = groupe.GetPropriete(StringCatalog.arw(-2049171563), (string)null);
				if (mdl == null)
				{
					mdl = Nom;
				}

				// Only fields owned by a table get the table-prefixed identifier; for any other
				// owner the raw value is used as it stands.
				if (Owner is Table)
				{
					mdl = JoindreNom(((Table)Owner).Identifiant, mdl);
				}
				//On force l'identifiant V1
				((IIdentifiableModifiable)this).SetIdentifiant(mdl);
			}

			//Il peut y avoir n'importe quoi ici
			return new RetourAvecListErreur();
		}

		/// <summary>
		/// Recalcule la position du champ
		/// </summary>
		/// <param name="modele"></param>
		public void RecalculerPosition(Modele modele)
		{
			// A null model leaves IdChampPrecedent unchanged rather than clearing it.
			if (modele == null)
			{
				return;
			}
			else
			{
				IdChampPrecedent = modele.GetChampPositionDansParent(this);
			}
		}

		/// <summary>
		/// Charge le chap depuis une sauvegarde
		/// </summary>
		/// <param name="groupe"></param>
		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Resets every field to its default first, so keys absent from the group leave
			// defaults rather than values from an earlier load.
			Initialiser();

			RetourAvecListErreur rExn = new RetourAvecListErreur();
			//Nom Traduit
			if (groupe.Contains(StringCatalog.arw(-2049173913), StringCatalog.arw(-2049175298)))
			{
				Nom = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049173913), StringCatalog.arw(-2049175298), null);
			}

			//Nom de l'origine
			if (groupe.Contains(StringCatalog.arw(-2049172920)) && args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				var nomAvantTraduction = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049172920), (string)null, null);
				NomAvantTraduction = nomAvantTraduction;
			}

			//Identifiant
			if (groupe.Contains(StringCatalog.arw(-2049175324)))
			{
				Identifiant = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049175324), (string)null, null);
			}

			//Visible
			IsVisible = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049172865), (string)null, true, null);
			//Champ précédent
			IdChampPrecedent = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049172881), (string)null, (string)null, null);

			// Runs after the identifier and name are read because, for the old format, it may
			// overwrite the identifier using the name.
			RetourAvecListErreur rExnControleCharger = InterneControlerCharger(groupe, isChargerDepuisGray);
			if (!rExnControleCharger.IsOperationReussie)
			{
				rExn.AddRange(rExnControleCharger);
			}
			return rExn;
		}

		/// <summary>
		/// Sauvegarde le champ
		/// </summary>
		/// <param name="groupe"></param>
		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			//A le premier on enregistre le parent
			InterneEnregistrerParent(groupe);

			// With Persistance and a non-empty untranslated name, the translated name is not
			// written and the untranslated name is written under the same key further down, so the
			// saved name is the original one.
			if (args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(NomAvantTraduction))
			{
				//Nom traduit
				groupe.AjouterValeur(Nom, StringCatalog.arw(-2049173913), String.Empty);

			}
			//Nom de l'origine
			if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
				groupe.AjouterValeur(NomAvantTraduction, StringCatalog.arw(-2049172920), String.Empty);
			}

			//Nom avant traduction
			if (args == EnumEnregistrerArgs.Persistance && !String.IsNullOrEmpty(NomAvantTraduction))
			{
				groupe.AjouterValeur(NomAvantTraduction, StringCatalog.arw(-2049173913), String.Empty);
			}


			//Identifiant
			groupe.AjouterValeur(Identifiant, StringCatalog.arw(-2049175324), String.Empty);
			//Visible
			groupe.AjouterValeur(IsVisible, StringCatalog.arw(-2049172865), true);
			//Champ précèdent
			groupe.AjouterValeur(IdChampPrecedent, StringCatalog.arw(-2049172881), (string)null);
		}

		/// <summary>
		/// Copie un objet ICopyable vers l'instance
		/// </summary>
		/// <param name="elementACopier"></param>
		public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Copying from anything other than a ChampBase throws rather than copying a partial
			// state.
			ChampBase champ = elementACopier as ChampBase;
			if (champ == null)
			{
				throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
			}

			Nom = champ.Nom;
			NomAvantTraduction = champ.NomAvantTraduction;
			NomAvantTraduction = champ.NomAvantTraduction;
			if (copyArgs.IsAvecIdentifiant)
			{
				Identifiant = champ.Identifiant;
			}
			// Heritage is copied into the existing instance, not shared with the source.
			Heritage.Copy(champ.Heritage, copyArgs);

			IsVisible = champ.IsVisible;
			// Parent and Owner are copied as references, so the copy points to the source's parent
			// and owner; ChampGroupe.Copy then repoints its children to itself.
			Parent = champ.Parent;
			Owner = champ.Owner;
			IdChampPrecedent = champ.IdChampPrecedent;
		}

		#endregion
		#region Initialisation

		/// <summary>
		/// Called from the constructor and at the start of every Charger, so overrides must call
		/// the base and must tolerate being called on a partially built object.
		/// </summary>
		protected virtual void Initialiser()
		{
			Nom = String.Empty;
			NomAvantTraduction = String.Empty;
			NomAvantTraduction = String.Empty;
			Heritage = new Heritage();

			IsVisible = true;
			IdChampPrecedent = null;
		}

		/// <summary>
		/// Crée une instance du champ
		/// </summary>
		/// <returns></returns>
		public abstract ICopyable CreerInstance();

		/// <summary>
		/// Retourne la clé du champ
		/// </summary>
		public abstract string Cle { get; }
		#endregion
	}
}
