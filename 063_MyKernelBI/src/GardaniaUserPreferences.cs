/*
 * Adds connection-tracking data and an attribute-value list to the user persisted by
 * UtilisateurGrayBase. The tracked fields are the last IP, the computer name, the start, end and
 * ping timestamps held as strings, the last auto-answer timestamp, and an origin enum. Charger and
 * Enregistrer each run the base step first. They then read or write the same seven keys, in the
 * same order and with the same defaults, so a saved user loads back the same values. Initialiser
 * resets every field to those defaults.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyException.FW.Extension;
using MyException.FW.Classe;
using MyException.FW;
using MyException.FW.Interface;
using MyIdentity.BI.Securite.MyEnum;

[ClasseAutomatized(Cle = "GardaniaUtilisateur", HasPostCharger = true, IsCopyable = false)]
internal sealed partial class GardaniaUserPreferences : UtilisateurGrayBase, IEnregistrable
{
    #region ctor

    /// <summary>
    /// Seeds the attribute list with one entry whose only value is Nom. Any later call to
    /// Initialiser replaces _attributsValeurs, which discards this entry.
    /// </summary>
    internal GardaniaUserPreferences(IFournisseurModele pFournisseurModele, string pUsername) : base(pFournisseurModele, pUsername)
    {
        _attributsValeurs[new Attribut(StringResources.GetString(-2049157808))] = new List<ValeurAttribut>() { new ValeurAttribut(Nom) };
    }

    #endregion ctor


    #region implement IPersistant

    public override RetourAvecListErreur Charger(GroupePersistantDico pGroupePersistantDico, EnumEnregistrerArgs pEnumerChargerParamArgs, bool pIsArgumentIncrementalTotalForce)
    {
        // Starts with no errors. Only failures from loading attribute values are added to it, so
        // reading the scalar properties never adds errors here.
        RetourAvecListErreur retourAvecErreur = new RetourAvecListErreur();

        RetourAvecListErreur retourChargement = base.Charger(pGroupePersistantDico, pEnumerChargerParamArgs, pIsArgumentIncrementalTotalForce);

        // A failed base load is returned as is, before any field of this class is touched.
        if (!retourChargement.IsOperationReussie) return retourChargement;

        // Some reads pass a second key argument that Enregistrer never writes. The fallback
        // string.Empty matches the default Enregistrer uses for the same key.
        _lastIpUser = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049174328), StringResources.GetString(-2049121420), string.Empty, null);
        _lastComputerName = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049168718), null, string.Empty, null);
        _lastTsStart = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049121429), StringResources.GetString(-2049121507), string.Empty, null);
        _lastTsEnd = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049121483), null, string.Empty, null);
        _lastTsPing = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049121476), null, string.Empty, null);
        _tsLastAutoAnswerMessenger = pGroupePersistantDico.GetProprieteAndRemove(StringResources.GetString(-2049121493), null, string.Empty, null);
        // The enum read falls back to default(EnumOrigineUtilisateur), the same default that
        // Enregistrer and Initialiser use.
        _origine = pGroupePersistantDico.GetProprieteAndRemove<EnumOrigineUtilisateur>(StringResources.GetString(-2049119022), null, default(EnumOrigineUtilisateur), null);

        // Attribute values are loaded after the base data and the scalar fields. Their errors are
        // merged into the result, but the fields already set stay set.
        RetourAvecListErreur retourAvecErreurAttributsValeurs = ChargerAttributsValeurs(pGroupePersistantDico);
        if (!retourAvecErreurAttributsValeurs.IsOperationReussie)
        {
            retourAvecErreur.AddRange(retourAvecErreurAttributsValeurs);
        }
        return retourAvecErreur;


    }

    /// <summary>
    /// Writes the base data first, then the seven keys Charger reads. This method does not write
    /// the attribute-value list.
    /// </summary>
    public override void Enregistrer(GroupePersistantDico pGroupePersistantDico, EnumEnregistrerArgs pEnumerEnregistrerParamArgs)
    {
        base.Enregistrer(pGroupePersistantDico, pEnumerEnregistrerParamArgs);
        pGroupePersistantDico.AjouterValeur(_lastIpUser, StringResources.GetString(-2049174328), string.Empty);
        pGroupePersistantDico.AjouterValeur(_lastComputerName, StringResources.GetString(-2049168718), string.Empty);
        pGroupePersistantDico.AjouterValeur(_lastTsStart, StringResources.GetString(-2049121429), string.Empty);
        pGroupePersistantDico.AjouterValeur(_lastTsEnd, StringResources.GetString(-2049121483), string.Empty);
        pGroupePersistantDico.AjouterValeur(_lastTsPing, StringResources.GetString(-2049121476), string.Empty);
        pGroupePersistantDico.AjouterValeur(_tsLastAutoAnswerMessenger, StringResources.GetString(-2049121493), string.Empty);
        pGroupePersistantDico.AjouterValeur<EnumOrigineUtilisateur>(_origine, StringResources.GetString(-2049119022), default(EnumOrigineUtilisateur));

    }

    /// <summary>
    /// Resets the seven fields to the same defaults that Charger uses as fallbacks, and replaces
    /// the attribute list with a new empty one.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        _lastIpUser = string.Empty;
        _lastComputerName = string.Empty;
        _lastTsStart = string.Empty;
        _lastTsEnd = string.Empty;
        _lastTsPing = string.Empty;
        _tsLastAutoAnswerMessenger = string.Empty;
        _origine = default(EnumOrigineUtilisateur);

        _attributsValeurs = new ListeAttributsValeurs();
    }
    #endregion implement IPersistant

    #region Implement IPersistant


    /// <summary>
    /// The persistence key is read from a resource string, not taken from the Cle given in the
    /// ClasseAutomatized attribute.
    /// </summary>
    public override string Cle => StringResources.GetString(-2049119029);

    #endregion

}
