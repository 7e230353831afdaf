/*
 * Holds the reference settings of an indicator operation and saves them under keys that depend on
 * that operation: percentage, cumul, difference or variation, and rank. The operation comes from a
 * delegate passed to the constructor. It is read once and cached, so every key choice in Charger,
 * Enregistrer and Copy follows that one value. Field references are kept twice: as string
 * identifiers that are loaded and saved, and as resolved field objects. ChargerChamp fills the
 * objects from an owner, and Postinit and PostCopy turn them back into identifiers. The expected
 * order is Charger, then ChargerChamp, then Enregistrer, which first rebuilds the identifiers from
 * the resolved objects.
 */
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.Interface;
using System;
using System.Linq;

namespace MyBuilder.BI.BI.Classe
{
	[ClasseAutomatizedAttribute(Cle = "IndicatorOperation", HasPreEnregistrer = true, HasPostCopy = true)]
	public sealed partial class OperationIndicateur : IReadOnlyOperationIndicateur, ICopyable, IEnregistrable
	{
		/// <summary>
		/// Supplies the operation. It is called only the first time GetOperation runs, never in the
		/// constructor, and CreerInstance passes it unchanged to the new instance.
		/// </summary>
		private readonly Func<EnumOperation> m_FuncOperation;

		/// <summary>
		/// Cache for the operation. It is null until GetOperation first runs and is never cleared,
		/// so this instance does not see a later change in what the delegate returns.
		/// </summary>
		private EnumOperation? m_Operation;

		/// <summary>
		/// Identifier of the row field. The stacked attributes describe the key choices that
		/// Charger makes by hand. The "Op..." pair is read for any operation except Pourcentage but
		/// is never written (ConditionEnregistrer false), and each other pair is tied to one
		/// operation through its Condition.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = "")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "OpChampRow", CleGray = "OpChampL", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() != EnumOperation.Pourcentage", ConditionEnregistrer = "false")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "RefChampRow", CleGray = "RefChampL", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Pourcentage")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "CumulChpRow", CleGray = "CumulChpLigne", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Cumul")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "DifVarChpRow", CleGray = "DifVarChpLigne", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "RankOnRowName", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Rang")]
		private string m_OperationChampRow;

		/// <summary>
		/// Resolved row field, set by ChargerChamp or through ReferenceLigne; Postinit and PostCopy
		/// rebuild m_OperationChampRow from it.
		/// </summary>
		private IChampSousTotal m_ChampRow;

		/// <summary>
		/// Column counterpart of m_OperationChampRow, using the same key scheme for each operation.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = "")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "OpChampColumn", CleGray = "OpChampC", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() != EnumOperation.Pourcentage", ConditionEnregistrer = "false")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "RefChampColumn", CleGray = "RefChampC", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Pourcentage")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "CumulChpColumn", CleGray = "CumulChpCol", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Cumul")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "DifVarChpColumn", CleGray = "DifVarChpCol", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "RankOnColumnName", ValeurParDefaut = "", IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Rang")]
		private string m_OperationChampColumn;

		private IChampSousTotal m_ChampColumn;

		/// <summary>
		/// Identifier of the reference indicator. It is loaded and saved only for Pourcentage, and
		/// ReInitialiser does not reset it.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsInitialiser = false, Cle = "RefChampIndicator", CleGray = "RefChampI", ValeurParDefaut = "", Condition = "GetOperation() == EnumOperation.Pourcentage")]
		private string m_OperationChampIndicator;

		private IChampIndicateur m_ChampIndicator;

		/// <summary>
		/// Row flag, taken from the key pair that matches the operation. The Rang key has no
		/// alternate name.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = false)]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "OpIsRefRow", CleGray = "OpIsRefL", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() != EnumOperation.Pourcentage", ConditionEnregistrer = "false")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "IsRefRow", CleGray = "IsRefL", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Pourcentage")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "CumulIsRow", CleGray = "CumulIsLigne", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Cumul")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "DifVarIsRow", CleGray = "DifVarIsLigne", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "IsRankOnRow", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Rang")]
		public bool IsReferenceLigne
		{
			get;
			set;
		}

		/// <summary>
		/// Column flag, chosen per operation in the same way as IsReferenceLigne.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = false)]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "OpIsRefColumn", CleGray = "OpIsRefC", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() != EnumOperation.Pourcentage", ConditionEnregistrer = "false")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "IsRefColumn", CleGray = "IsRefC", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Pourcentage")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "CumulIsColumn", CleGray = "CumulIsCol", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Cumul")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "DifVarIsColumn", CleGray = "DifVarIsCol", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation")]
		[ProprieteAutomatizedAttribute(IsCopyable = false, IsInitialiser = false, Cle = "IsRankOnColumn", ValeurParDefaut = false, IsChargerSiPropExiste = true, Condition = "GetOperation() == EnumOperation.Rang")]
		public bool IsReferenceColonne
		{
			get;
			set;
		}

		/// <summary>
		/// Setting this does not touch m_OperationChampRow; the identifier follows it only once
		/// Postinit (through Enregistrer) or PostCopy runs.
		/// </summary>
		[ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, Cle = "OpChampRow", CleGray = "OpChampL")]
		public IChampSousTotal ReferenceLigne
		{
			get
			{
				return m_ChampRow;
			}
			set
			{
				m_ChampRow = value;
			}
		}

		[ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, Cle = "OpChampColumn", CleGray = "OpChampC")]
		public IChampSousTotal ReferenceColonne
		{
			get
			{
				return m_ChampColumn;
			}
			set
			{
				m_ChampColumn = value;
			}
		}

		[ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, Cle = "RefChampIndicator", CleGray = "RefChampI")]
		public IChampIndicateur ReferenceIndicateur
		{
			get
			{
				return m_ChampIndicator;
			}
			set
			{
				m_ChampIndicator = value;
			}
		}

		/// <summary>
		/// Defaults to true in ReInitialiser and when neither key exists on load, and Enregistrer
		/// passes true as its default.
		/// </summary>
		[ProprieteAutomatizedAttribute(Cle = "IsPrevious", CleGray = "IsPrecedent", ValeurParDefaut = true)]
		public bool IsPrecedent
		{
			get;
			set;
		}

		[ProprieteAutomatizedAttribute(Cle = "IsCumulInverted", ValeurParDefaut = false)]
		public bool IsCumulInverted
		{
			get;
			set;
		}

		/// <summary>
		/// Same value as the Cle given in the class attribute.
		/// </summary>
		public string Cle
		{
			get
			{
				return "IndicatorOperation";
			}
		}

		/// <summary>
		/// ReInitialiser only assigns defaults and does not call GetOperation, so the delegate is
		/// not called during construction.
		/// </summary>
		public OperationIndicateur(Func<EnumOperation> getOperation)
		{
			m_FuncOperation = getOperation;
			ReInitialiser();
		}

		/// <summary>
		/// The new instance shares the delegate but starts with an empty cache, so it asks the
		/// delegate again on its first GetOperation call.
		/// </summary>
		public ICopyable CreerInstance()
		{
			return new OperationIndicateur(m_FuncOperation);
		}

		/// <summary>
		/// Example: if the delegate returns Cumul on the first call, every later call returns Cumul
		/// from m_Operation without calling the delegate again.
		/// </summary>
		public EnumOperation GetOperation()
		{
			if (!m_Operation.HasValue)
			{
				m_Operation = m_FuncOperation();
			}
			return m_Operation.Value;
		}

		/// <summary>
		/// Resolves the stored identifiers into field objects. With isDest the name is searched
		/// among destination fields and the first one is kept, or null if none; otherwise the field
		/// is looked up by identifier. An empty identifier leaves the current reference untouched.
		/// </summary>
		internal void ChargerChamp(IChampOwner owner, bool isDest)
		{
			if (!string.IsNullOrEmpty(m_OperationChampColumn))
			{
				if (isDest)
				{
					ReferenceColonne = owner.EnumererChampDestByNom<ChampReport>(m_OperationChampColumn).FirstOrDefault();
				}
				else
				{
					ReferenceColonne = owner.GetChampByIdentifiant<ChampReport>(m_OperationChampColumn);
				}
			}
			if (!string.IsNullOrEmpty(m_OperationChampRow))
			{
				if (isDest)
				{
					ReferenceLigne = owner.EnumererChampDestByNom<ChampReport>(m_OperationChampRow).FirstOrDefault();
				}
				else
				{
					ReferenceLigne = owner.GetChampByIdentifiant<ChampReport>(m_OperationChampRow);
				}
			}
			// Returning here skips only the indicator, because the column and row have already
			// been resolved above.
			if (string.IsNullOrEmpty(m_OperationChampIndicator))
			{
				return;
			}
			if (isDest)
			{
				// The result is typed ChampReport and is assigned to both indicator and sub-total
				// references, so ChampReport has to convert to both IChampIndicateur and
				// IChampSousTotal for this to compile.
				ReferenceIndicateur = owner.EnumererChampDestByNom<ChampReport>(m_OperationChampIndicator).FirstOrDefault();
			}
			else
			{
				ReferenceIndicateur = owner.GetChampByIdentifiant<ChampReport>(m_OperationChampIndicator);
			}
		}

		/// <summary>
		/// Rebuilds the three identifiers from the resolved fields, and a null field gives an empty
		/// identifier. A string loaded by Charger whose reference is still null is therefore
		/// cleared here.
		/// </summary>
		private void Postinit(GroupePersistantDico groupe)
		{
			m_OperationChampRow = ((ReferenceLigne != null) ? ReferenceLigne.Identifiant : string.Empty);
			m_OperationChampColumn = ((ReferenceColonne != null) ? ReferenceColonne.Identifiant : string.Empty);
			m_OperationChampIndicator = ((ReferenceIndicateur != null) ? ReferenceIndicateur.Identifiant : string.Empty);
		}

		/// <summary>
		/// Same rebuild as Postinit, run at the end of Copy. Afterwards each identifier equals the
		/// Identifiant of its copied reference, or is empty.
		/// </summary>
		private void PostCopy()
		{
			m_OperationChampRow = ((ReferenceLigne != null) ? ReferenceLigne.Identifiant : string.Empty);
			m_OperationChampColumn = ((ReferenceColonne != null) ? ReferenceColonne.Identifiant : string.Empty);
			m_OperationChampIndicator = ((ReferenceIndicateur != null) ? ReferenceIndicateur.Identifiant : string.Empty);
		}

		/// <summary>
		/// Starts from defaults through ReInitialiser, then reads each value through the key pair
		/// that matches the operation; the second key of a pair is its alternate (gray) name. No
		/// error is added, so the returned list stays as freshly built.
		/// </summary>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			ReInitialiser();
			RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
			// For every operation except Pourcentage, the "Op..." key is tried first. A later
			// block for the specific operation that also matches overwrites it. Example: for Cumul
			// with OpIsRefRow=true and CumulIsRow=false, IsReferenceLigne ends false.
			if (groupe.Contains("OpIsRefRow", "OpIsRefL") && GetOperation() != EnumOperation.Pourcentage)
			{
				IsReferenceLigne = groupe.GetProprieteAndRemove<bool>("OpIsRefRow", "OpIsRefL");
			}
			if (groupe.Contains("IsRefRow", "IsRefL") && GetOperation() == EnumOperation.Pourcentage)
			{
				IsReferenceLigne = groupe.GetProprieteAndRemove<bool>("IsRefRow", "IsRefL");
			}
			if (groupe.Contains("CumulIsRow", "CumulIsLigne") && GetOperation() == EnumOperation.Cumul)
			{
				IsReferenceLigne = groupe.GetProprieteAndRemove<bool>("CumulIsRow", "CumulIsLigne");
			}
			// This pair tests DifVarIsLigne first, which is the name Enregistrer writes for this
			// flag.
			if (groupe.Contains("DifVarIsLigne", "DifVarIsRow") && (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation))
			{
				IsReferenceLigne = groupe.GetProprieteAndRemove<bool>("DifVarIsLigne", "DifVarIsRow");
			}
			// Rang keys are single names with no alternate.
			if (groupe.Contains("IsRankOnRow") && GetOperation() == EnumOperation.Rang)
			{
				IsReferenceLigne = groupe.GetProprieteAndRemove<bool>("IsRankOnRow");
			}
			if (groupe.Contains("OpIsRefColumn", "OpIsRefC") && GetOperation() != EnumOperation.Pourcentage)
			{
				IsReferenceColonne = groupe.GetProprieteAndRemove<bool>("OpIsRefColumn", "OpIsRefC");
			}
			if (groupe.Contains("IsRefColumn", "IsRefC") && GetOperation() == EnumOperation.Pourcentage)
			{
				IsReferenceColonne = groupe.GetProprieteAndRemove<bool>("IsRefColumn", "IsRefC");
			}
			if (groupe.Contains("CumulIsColumn", "CumulIsCol") && GetOperation() == EnumOperation.Cumul)
			{
				IsReferenceColonne = groupe.GetProprieteAndRemove<bool>("CumulIsColumn", "CumulIsCol");
			}
			if (groupe.Contains("DifVarIsColumn", "DifVarIsCol") && (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation))
			{
				IsReferenceColonne = groupe.GetProprieteAndRemove<bool>("DifVarIsColumn", "DifVarIsCol");
			}
			if (groupe.Contains("IsRankOnColumn") && GetOperation() == EnumOperation.Rang)
			{
				IsReferenceColonne = groupe.GetProprieteAndRemove<bool>("IsRankOnColumn");
			}
			// Identifiers follow the same rule as the flags: the "Op..." key is read first, and
			// the operation-specific key, read last, wins when both exist.
			if (groupe.Contains("OpChampRow", "OpChampL") && GetOperation() != EnumOperation.Pourcentage)
			{
				m_OperationChampRow = groupe.GetProprieteAndRemove("OpChampRow", "OpChampL");
			}
			if (groupe.Contains("RefChampRow", "RefChampL") && GetOperation() == EnumOperation.Pourcentage)
			{
				m_OperationChampRow = groupe.GetProprieteAndRemove("RefChampRow", "RefChampL");
			}
			if (groupe.Contains("CumulChpRow", "CumulChpLigne") && GetOperation() == EnumOperation.Cumul)
			{
				m_OperationChampRow = groupe.GetProprieteAndRemove("CumulChpRow", "CumulChpLigne");
			}
			if (groupe.Contains("DifVarChpRow", "DifVarChpLigne") && (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation))
			{
				m_OperationChampRow = groupe.GetProprieteAndRemove("DifVarChpRow", "DifVarChpLigne");
			}
			if (groupe.Contains("RankOnRowName") && GetOperation() == EnumOperation.Rang)
			{
				m_OperationChampRow = groupe.GetProprieteAndRemove("RankOnRowName");
			}
			if (groupe.Contains("OpChampColumn", "OpChampC") && GetOperation() != EnumOperation.Pourcentage)
			{
				m_OperationChampColumn = groupe.GetProprieteAndRemove("OpChampColumn", "OpChampC");
			}
			if (groupe.Contains("RefChampColumn", "RefChampC") && GetOperation() == EnumOperation.Pourcentage)
			{
				m_OperationChampColumn = groupe.GetProprieteAndRemove("RefChampColumn", "RefChampC");
			}
			if (groupe.Contains("CumulChpColumn", "CumulChpCol") && GetOperation() == EnumOperation.Cumul)
			{
				m_OperationChampColumn = groupe.GetProprieteAndRemove("CumulChpColumn", "CumulChpCol");
			}
			if (groupe.Contains("DifVarChpColumn", "DifVarChpCol") && (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation))
			{
				m_OperationChampColumn = groupe.GetProprieteAndRemove("DifVarChpColumn", "DifVarChpCol");
			}
			if (groupe.Contains("RankOnColumnName") && GetOperation() == EnumOperation.Rang)
			{
				m_OperationChampColumn = groupe.GetProprieteAndRemove("RankOnColumnName");
			}
			// Read only for Pourcentage, and empty when both keys are missing. For other
			// operations the field keeps its earlier value, because ReInitialiser leaves it alone.
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				m_OperationChampIndicator = groupe.GetProprieteAndRemove("RefChampIndicator", "RefChampI", string.Empty);
			}
			// These two options are read for every operation. IsCumulInverted has only one key,
			// hence the null alternate.
			IsPrecedent = groupe.GetProprieteAndRemove("IsPrevious", "IsPrecedent", defaut: true);
			IsCumulInverted = groupe.GetProprieteAndRemove<bool>("IsCumulInverted", null, defaut: false);
			return retourAvecListErreur;
		}

		/// <summary>
		/// Postinit runs first, so the saved identifiers come from the current references rather
		/// than the strings last loaded. An identifier whose reference was never resolved (null) is
		/// written empty, which is why ChargerChamp has to come between Charger and this call.
		/// </summary>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			Postinit(groupe);
			// Only the current keys are written, never the "Op..." ones, so a file loaded through
			// the "Op..." keys is written back under the operation-specific keys. For
			// EnumOperation.Aucune none of the reference values are saved.
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				// Each row flag is written under the key for its operation only, so exactly one of
				// these four blocks writes when the operation is one of the five handled.
				groupe.AjouterValeur(IsReferenceLigne, "IsRefRow", defaut: false);
			}
			if (GetOperation() == EnumOperation.Cumul)
			{
				groupe.AjouterValeur(IsReferenceLigne, "CumulIsRow", defaut: false);
			}
			if (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation)
			{
				// Written as DifVarIsLigne, one of the two names Charger accepts for this flag.
				groupe.AjouterValeur(IsReferenceLigne, "DifVarIsLigne", defaut: false);
			}
			if (GetOperation() == EnumOperation.Rang)
			{
				groupe.AjouterValeur(IsReferenceLigne, "IsRankOnRow", defaut: false);
			}
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				groupe.AjouterValeur(IsReferenceColonne, "IsRefColumn", defaut: false);
			}
			if (GetOperation() == EnumOperation.Cumul)
			{
				groupe.AjouterValeur(IsReferenceColonne, "CumulIsColumn", defaut: false);
			}
			if (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation)
			{
				// Written as DifVarIsColumn, the first name Charger checks for this flag.
				groupe.AjouterValeur(IsReferenceColonne, "DifVarIsColumn", defaut: false);
			}
			if (GetOperation() == EnumOperation.Rang)
			{
				groupe.AjouterValeur(IsReferenceColonne, "IsRankOnColumn", defaut: false);
			}
			// Row identifier as Postinit just rebuilt it from ReferenceLigne.
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				groupe.AjouterValeur(m_OperationChampRow, "RefChampRow", string.Empty);
			}
			if (GetOperation() == EnumOperation.Cumul)
			{
				groupe.AjouterValeur(m_OperationChampRow, "CumulChpRow", string.Empty);
			}
			if (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation)
			{
				groupe.AjouterValeur(m_OperationChampRow, "DifVarChpRow", string.Empty);
			}
			if (GetOperation() == EnumOperation.Rang)
			{
				groupe.AjouterValeur(m_OperationChampRow, "RankOnRowName", string.Empty);
			}
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				groupe.AjouterValeur(m_OperationChampColumn, "RefChampColumn", string.Empty);
			}
			if (GetOperation() == EnumOperation.Cumul)
			{
				groupe.AjouterValeur(m_OperationChampColumn, "CumulChpColumn", string.Empty);
			}
			if (GetOperation() == EnumOperation.Difference || GetOperation() == EnumOperation.Variation)
			{
				groupe.AjouterValeur(m_OperationChampColumn, "DifVarChpColumn", string.Empty);
			}
			if (GetOperation() == EnumOperation.Rang)
			{
				groupe.AjouterValeur(m_OperationChampColumn, "RankOnColumnName", string.Empty);
			}
			// The indicator identifier is written only for Pourcentage, matching the only case in
			// which Charger reads it.
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				groupe.AjouterValeur(m_OperationChampIndicator, "RefChampIndicator", string.Empty);
			}
			// Written for every operation, just as Charger reads them.
			groupe.AjouterValeur(IsPrecedent, "IsPrevious", defaut: true);
			groupe.AjouterValeur(IsCumulInverted, "IsCumulInverted", defaut: false);
		}

		/// <summary>
		/// Takes every setting from another OperationIndicateur and points at the same field
		/// objects as the source. The target keeps its own cached operation, which decides only
		/// whether the indicator identifier string is taken.
		/// </summary>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			// Any other ICopyable type is rejected with InterneException.
			if (!(elementACopier is OperationIndicateur operationIndicateur))
			{
				throw new InterneException($"Comparaison impossible entre {elementACopier.GetType()} et {GetType()}");
			}
			IsReferenceLigne = operationIndicateur.IsReferenceLigne;
			IsReferenceColonne = operationIndicateur.IsReferenceColonne;
			m_OperationChampRow = operationIndicateur.m_OperationChampRow;
			ReferenceLigne = operationIndicateur.ReferenceLigne;
			m_OperationChampColumn = operationIndicateur.m_OperationChampColumn;
			ReferenceColonne = operationIndicateur.ReferenceColonne;
			if (GetOperation() == EnumOperation.Pourcentage)
			{
				m_OperationChampIndicator = operationIndicateur.m_OperationChampIndicator;
			}
			// The indicator reference is copied for every operation, so PostCopy can give a
			// non-empty indicator identifier even when the operation is not Pourcentage.
			ReferenceIndicateur = operationIndicateur.ReferenceIndicateur;
			IsPrecedent = operationIndicateur.IsPrecedent;
			IsCumulInverted = operationIndicateur.IsCumulInverted;
			// Overwrites the three identifiers copied above with values taken from the copied
			// references.
			PostCopy();
		}

		/// <summary>
		/// Resets the flags, the row and column identifiers and the two options. The indicator
		/// identifier and the three resolved references are left as they are, so after Charger any
		/// references set before are still present until ChargerChamp replaces them.
		/// </summary>
		private void ReInitialiser()
		{
			IsReferenceLigne = false;
			IsReferenceColonne = false;
			m_OperationChampRow = string.Empty;
			m_OperationChampColumn = string.Empty;
			IsPrecedent = true;
			IsCumulInverted = false;
		}
	}
}
