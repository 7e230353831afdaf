/*
 * Represents a table that may point to a source Modele by identifier and does not keep its field
 * formulas after loading. Charger loads the base table first, then takes the SQL name, the last
 * successful ETL date and the model identifier out of the persisted group. ChargerTermine then
 * clears every field formula and falls back to the table name when no model identifier was stored.
 * LierModeleSource later turns that identifier into a Modele through an identifier generator.
 * Enregistrer adds only the SQL name and the model identifier to the base data, and Copy carries
 * all four values, including the ModeleSource reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyDatabase.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.BI.Classe
{
	[ClasseAutomatized(Cle = "TableDW", HasPostCharger = true, HasPostCopy = true)]
	[DebuggerDisplay("Nom = {Nom}, Alias = {Alias}, IsModeleSource = {IdModele}")]
	public sealed partial class TableDW: Table, IModeleEtTableDW
	{
		#region properties
		/// <summary>
		/// Exposed through NomSQL and persisted under "SQLName"; when loading, Charger also passes
		/// "NomSQL" as the second key name for this value.
		/// </summary>
		[ProprieteAutomatized(Cle = "SQLName", CleGray = "NomSQL", ValeurParDefaut = "")]
		private String mNomSQL;
		/// <summary>
		/// Get the property SQLName
		/// </summary>
		public override String NomSQL
		{
			get { return mNomSQL; }			
		}
		
		/// <summary>
		/// rewrite SQLName's property value
		/// </summary>
		/// <param name="nomSQL">new value for SQLName</param>
		public override void SetNomSQL(String nomSQL)
		{
			mNomSQL = nomSQL;
		}

		/// <summary>
		/// Enregistrer never writes this value. Charger fills it only while it is still null, so a
		/// date already set on the instance survives a reload.
		/// </summary>
		private DateTime? mDateDernierETLOk;
		/// <summary>
		/// Get/Set the property DateLastETLOKDW
		/// </summary>
		[ProprieteAutomatized(Cle = "DateLastETLOK", ValeurParDefaut = null, ConditionEnregistrer = "false", ConditionCharger = "DateDernierETLOk == null")]
		public DateTime? DateDernierETLOk
		{
			get { return mDateDernierETLOk; }
			set { mDateDernierETLOk = value;}
		}
		
		/// <summary>
		/// Identifier of the source Modele. SetLienModeleSource sets it from Modele.Identifiant,
		/// and ChargerTermine defaults it to Nom when it is empty after loading.
		/// </summary>
		private String mIdModele;
		/// <summary>
		/// Get the property IdModele
		/// </summary>
		[ProprieteAutomatized(Cle = "IdModele", ValeurParDefaut = "")]
		public String IdModele
		{
			get { return mIdModele; }			
			private set { mIdModele = value;}
		}	
		
		/// <summary>
		/// Get the property Modele
		/// </summary>
		[Obvious]
		public Modele ModeleSource
		{
			get { return mModeleSource; }			
			private set { mModeleSource = value;}
		}
		#endregion properties
		
		private TableDW(): base()
		{
		}

		/// <summary>
		/// The alias argument is stored as IdModele, not kept as a separate alias; the name goes to
		/// the base Table.
		/// </summary>
		internal TableDW(String name, String alias, string nomSQL) : 
			base(name)
		{
			IdModele = alias;
			mNomSQL = nomSQL;
		}

		public void SetLienModeleSource(Modele modeleSource)
		{
			// A null model is ignored and leaves both ModeleSource and IdModele as they were;
			// otherwise the two are set together so they stay in step.
			if (modeleSource != null)
			{
				ModeleSource = modeleSource;
				IdModele = modeleSource.Identifiant;
			}
		}

		internal void LierModeleSource(IGenerateurIdentifiant<ItemProjetBase> gen)
		{
			// With no identifier or no generator, the table name is replaced by the error text.
			// When the lookup finds nothing or returns an item that is not a Modele, the as cast
			// yields null and the table stays unlinked with its name unchanged.
			if (!String.IsNullOrEmpty(IdModele) && gen != null)
			{
				var lSource =
					gen.GetByIdentifiant(IdModele, null) as Modele;
				if (lSource != null)
					SetLienModeleSource(lSource);
			}
			else
			{
				Nom = Traduction.rs_Erreur; // la table est modifiée aussi
			}
		}

		/// <summary>
		/// Empty override, so the base implementation does not run for fields of this table.
		/// </summary>
		protected override void SetQualificationChamp(Champ champ)
		{
		}

		/// <summary>
		/// Runs at the end of Charger. Each Champ yielded by ChampHelper.EnumererArbreChamp has its
		/// formula cleared in its current language and is then told loading is finished. The
		/// IdModele fallback runs last, so a table saved without a model identifier and named
		/// "Ventes" reloads with IdModele "Ventes".
		/// </summary>
		private RetourAvecListErreur ChargerTermine(bool isChargerDepuisGray)
		{
			var falses =
				ChampHelper.EnumererArbreChamp(Champs).OfType<Champ>();
			foreach (var item in falses)
			{
				item.TexteFormule.SetTexte(string.Empty, item.TexteFormule.Langue, item.Owner);
				item.OwnerChargementFini(isChargerDepuisGray);
			}
			if (string.IsNullOrEmpty(IdModele))
				IdModele = Nom;
			return new RetourAvecListErreur();
		}

		private void CopierParametresCopieModele(TableDW tmpTable)
		{
			ModeleSource = tmpTable.ModeleSource;
		}
		
		/// <summary>
		/// Create a new instance of <see cref="ICopyable"/>
		/// Can be sub-classed to use a new kind of object.
		/// </summary>
		/// <returns></returns>
		public override ICopyable CreerInstance()
		{
			return new TableDW();
		}
		
		/// <summary>
		/// Extract <typeparamref name="T"/> object from <paramref name="groupe"/>
		/// </summary>
		/// <param name="groupe"></param>
		/// <returns></returns>
		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
			RetourAvecListErreur retourAvecListErreur1 = base.Charger(groupe, args, isChargerDepuisGray);
			// A failed base load stops here and returns the base errors before any TableDW
			// property is read.
			if (!retourAvecListErreur1.IsOperationReussie)
			{
				return retourAvecListErreur1;
			}
			this.mNomSQL = groupe.GetProprieteAndRemove<String>("SQLName", "NomSQL", String.Empty) as string;
			Boolean falseOrNull = this.DateDernierETLOk == null;
			if (falseOrNull)
			{
				this.DateDernierETLOk =
					groupe.GetProprieteDateTimeAndRemove("DateLastETLOK", (string)null, (Nullable<DateTime>)null);
			}
			this.IdModele = groupe.GetProprieteAndRemove<String>("IdModele", (string)null, string.Empty) as string;
			// Must come after IdModele is read, because ChargerTermine uses IdModele to decide
			// whether to fall back to Nom.
			RetourAvecListErreur retourAvecListErreur3 = ChargerTermine(isChargerDepuisGray);
			if (!retourAvecListErreur3.IsOperationReussie)
			{
				retourAvecListErreur.AddRange(retourAvecListErreur3);
			}
			return retourAvecListErreur;
		}
		
		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			base.Enregistrer(groupe, args);
			// DateDernierETLOk is not written here, which matches ConditionEnregistrer = "false"
			// on its attribute.
			groupe.AjouterValeur(mNomSQL, "SQLName", string.Empty);
			groupe.AjouterValeur(IdModele, "IdModele", string.Empty);
		}
		
		/// <summary>
		/// Copy <paramref name="elementACopier"/> into the current object.
		/// The copy is generated by <see cref="IPersistanceManager{GroupePersistantDico}"/> functions.
		/// </summary>
		/// <param name="elementACopier">element to copy</param>
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);
			// The base copy has already run when this type check happens; a source that is not a
			// TableDW raises InterneException.
			TableDW actionContexteLigne = elementACopier as TableDW;
			if (actionContexteLigne == null)
			{
				throw new InterneException(string.Concat("Impossible de copier l'objet de type ", elementACopier.GetType(), " dans l'objet de type ", GetType()));
			}			
			mNomSQL = actionContexteLigne.mNomSQL;
			DateDernierETLOk = actionContexteLigne.DateDernierETLOk;			
			this.IdModele = actionContexteLigne.IdModele;
			// Assigns the same ModeleSource instance rather than copying the model.
			CopierParametresCopieModele(actionContexteLigne);
		}
		
		protected override void Initialiser()
		{
			// After the base reset, the SQL name and IdModele become empty and the ETL date
			// becomes null; ModeleSource is not reset here.
			base.Initialiser();
			mNomSQL = string.Empty;
			DateDernierETLOk = default(DateTime?);
			this.IdModele = string.Empty; 
		}
		
		/// <summary>
		/// Get string used for managing this object.
		/// </summary>
		public override string Cle
		{
			get
			{
				// Matches the Cle given in the ClasseAutomatized attribute on the class.
				return ("TableDW");
			}
		}
	}
}
