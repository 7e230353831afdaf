/*
 * Holds five user preference flags on top of PreferenceBase and moves them between memory and a
 * persisted key/value group. Charger reads each flag once the base load has succeeded, and
 * Enregistrer writes them back. Copy takes them from another PreferenceData, and Initialiser
 * resets them. The defaults agree across the attributes, Initialiser and the load calls: false,
 * true, null, null and true. The two nullable flags keep null as a third state, which Enregistrer
 * leaves unwritten.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyPreference;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;

namespace MyData.RUI.MyPreference;

[ClasseAutomatized]
public sealed class PreferenceData : PreferenceBase, ICopyable, IEnregistrable
{
	private bool _isAffichageMultiRequete;

	private bool _isProposerOuvrirExport;

	/// <summary>
	/// Null is kept as its own state, and Enregistrer writes no entry for it.
	/// </summary>
	private bool? _isMessageModificationDictionnaire;

	private bool? _isMessageDescriptionAS400;

	private bool _isMessageSuppressionElement;

	[ProprieteAutomatized(CleGray = "IsShowMultiRequest", Cle = "IsAffichageMultiRequete", ValeurParDefaut = false, TypeDeCopie = EnumCasDeCopie.CopieDeReference)]
	public bool IsAffichageMultiRequete
	{
		get
		{
			return _isAffichageMultiRequete;
		}
		set
		{
			_isAffichageMultiRequete = value;
		}
	}

	[ProprieteAutomatized(Cle = "IsAskOpenExportZoom", ValeurParDefaut = true)]
	public bool IsProposerOuvrirExportZoom
	{
		get
		{
			return _isProposerOuvrirExport;
		}
		set
		{
			_isProposerOuvrirExport = value;
		}
	}

	[ProprieteAutomatized(Cle = "IsAskChangeDictionary", ValeurParDefaut = null)]
	public bool? IsMessageModificationDictionnaire
	{
		get
		{
			return _isMessageModificationDictionnaire;
		}
		set
		{
			_isMessageModificationDictionnaire = value;
		}
	}

	[ProprieteAutomatized(Cle = "IsAskDescriptionAS400", ValeurParDefaut = null)]
	public bool? IsMessageDescriptionAS400
	{
		get
		{
			return _isMessageDescriptionAS400;
		}
		set
		{
			_isMessageDescriptionAS400 = value;
		}
	}

	[ProprieteAutomatized(Cle = "IsAskDeleteElement", ValeurParDefaut = true)]
	public bool IsMessageSuppressionElement
	{
		get
		{
			return _isMessageSuppressionElement;
		}
		set
		{
			_isMessageSuppressionElement = value;
		}
	}

    public override ICopyable CreerInstance()
		{
			return new PreferenceData();
		}

    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
	{
		RetourAvecListErreur retour = new RetourAvecListErreur();
		// The base load runs first. If it fails, its result is returned at once and none of this
		// class's flags are read, so they keep whatever values they had before.
		RetourAvecListErreur retourAvecListErreur = base.Charger(groupe, args, isChargerDepuisGray);
		if (!retourAvecListErreur.IsOperationReussie)
		{
			return retourAvecListErreur;
		}
		// Only this read passes a second key along with the first; the other reads pass null
		// instead.
		IsAffichageMultiRequete = groupe.GetProprieteAndRemove<bool>(StringDecoder.GetText(-1034665353), StringDecoder.GetText(-1034665455), defaut: false);
		IsProposerOuvrirExportZoom = groupe.GetProprieteAndRemove(StringDecoder.GetText(-1034665410), (string)null, defaut: true);
		IsMessageModificationDictionnaire = groupe.GetProprieteAsNullableAndRemove<bool>(StringDecoder.GetText(-1034665436));
		IsMessageDescriptionAS400 = groupe.GetProprieteAsNullableAndRemove<bool>(StringDecoder.GetText(-1034665280));
		IsMessageSuppressionElement = groupe.GetProprieteAndRemove(StringDecoder.GetText(-1034665236), (string)null, defaut: true);
		// Returns a fresh empty result rather than the base one, once the base load has succeeded.
		return retour;
	}

	public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
	{
		base.Enregistrer(groupe, args);
		// The third argument matches the default that Charger uses for the same key: false here,
		// and true for the export and deletion flags.
		groupe.AjouterValeur(IsAffichageMultiRequete, StringDecoder.GetText(-1034665353), false);
		groupe.AjouterValeur(IsProposerOuvrirExportZoom, StringDecoder.GetText(-1034665410), true);
		// Nullable flags are written only when they hold a value, so a null leaves no entry in the
		// group.
		if (IsMessageModificationDictionnaire.HasValue)
		{
			groupe.AjouterValeur(IsMessageModificationDictionnaire.Value, StringDecoder.GetText(-1034665436));
		}
		if (IsMessageDescriptionAS400.HasValue)
		{
			groupe.AjouterValeur(IsMessageDescriptionAS400.Value, StringDecoder.GetText(-1034665280));
		}
		groupe.AjouterValeur(IsMessageSuppressionElement, StringDecoder.GetText(-1034665236), true);
	}

	public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
	{
		base.Copy(elementACopier, copyArgs);
		// base.Copy has already run by the time this check fails, so the base part of this object
		// is overwritten even when the exception is thrown.
		if (!(elementACopier is PreferenceData preference))
		{
			throw new InterneException($"{StringDecoder.GetText(-1034665323)}{elementACopier.GetType()}{StringDecoder.GetText(-1034665139)}{GetType()}");
		}
		IsAffichageMultiRequete = preference.IsAffichageMultiRequete;
		IsProposerOuvrirExportZoom = preference.IsProposerOuvrirExportZoom;
		IsMessageModificationDictionnaire = preference.IsMessageModificationDictionnaire;
		IsMessageDescriptionAS400 = preference.IsMessageDescriptionAS400;
		IsMessageSuppressionElement = preference.IsMessageSuppressionElement;
	}

	protected override void Initialiser()
	{
		base.Initialiser();
		// Resets the flags to the same defaults declared in the ProprieteAutomatized attributes
		// above.
		IsAffichageMultiRequete = false;
		IsProposerOuvrirExportZoom = true;
		IsMessageModificationDictionnaire = null;
		IsMessageDescriptionAS400 = null;
		IsMessageSuppressionElement = true;
	}
}
