/*
 * Describes a CData REST connection. It adds a base URI, a suffix appended to it, a raw model
 * parameter and an in-memory dictionary of additional parameters. ToConnexionString combines the
 * base pairs with the auth scheme, the URL-encoded URI plus suffix and the model parameter.
 * GetParametres returns that string together with the additional parameters. Charger and
 * Enregistrer store the simple values under fixed keys and the dictionary as a list of key/value
 * groups, through private helpers. Copy replaces the dictionary's contents with those of the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(
    Cle = "CDataDataBaseRest",
    HasPostEnregistrer = true,
    HasPostCharger = true,
    HasPostCopy = true
)]
public sealed class BaseDeDonneeCDataRest : BaseDeDonneeCDataBase, ICopyable, IEnregistrable
{
    #region Constructeurs

    /// <summary>
    /// Used only by CreerInstance; Initialiser must run here so AdditionalParametres exists before
    /// ChargerAdditionnalUrl or CopyAdditionnalUrl add to it.
    /// </summary>
    private BaseDeDonneeCDataRest()
    {
        Initialiser();
    }

    /// <summary>
    /// The connection type defaults to REST but can be overridden by the caller.
    /// </summary>
    public BaseDeDonneeCDataRest(string nom, EnumConnexion typeConnexion = EnumConnexion.CDataRest) : base(nom, typeConnexion)
    {
    }

    #endregion

    #region Propriétés

    [ProprieteAutomatized(
        Cle = "URI",
        ValeurParDefaut = ""
    )]
    public string URI { get; set; }

    /// <summary>
    /// Appended directly after URI with no separator added. For example, a URI ending in "/api"
    /// with a suffix of "/v1/my items" gives "/api/v1/my%20items" after path encoding.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "AdditionalUrl",
        ValeurParDefaut = ""
    )]
    public string ComplementURL { get; set; }

    /// <summary>
    /// Passed whole as one string to AddOrReplaceParametre. It is written out only when not empty.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "ParametreModele",
        ValeurParDefaut = "",
        ConditionEnregistrer = "!ParametreModele.IsStringNullOrEmpty()"
    )]
    internal string ParametreModele { get; set; }

    /// <summary>
    /// Its entries are saved by EnregistrerAdditionnalUrl, restored by ChargerAdditionnalUrl and
    /// copied by CopyAdditionnalUrl, not by the attribute.
    /// </summary>
    [ProprieteAutomatized(
        IsPersistant = false,
        IsCopyable = false,
        ValeurParDefaut = "$new Dictionary<string, string>()$"
    )]
    internal Dictionary<string, string> AdditionalParametres { get; set; }

    #endregion

    #region Methodes protégées

    /// <summary>
    /// The connection-string entry is created first and the additional parameters are added to the
    /// same dictionary after it.
    /// </summary>
    protected override Dictionary<string, string> GetParametres()
    {
        var parameters = new Dictionary<string, string>
        {
            {
                CDataConstantesConnexion.ChaineConnexion,
                ToConnexionString()
            }
        };

        parameters.AddRange(AdditionalParametres);
        return parameters;
    }

    /// <summary>
    /// ClientCredentials, OAuth20 and OAuth20ConnectCloud all map to the same OAuth 2.0 scheme.
    /// Aucun and any unlisted value give an empty string, which ToConnexionString replaces with
    /// "None".
    /// </summary>
    public override string AuthScheme
    {
        get
        {
            string result;
            switch (TypeAuthentification)
            {
                case MyEnum.EnumTypeAuthentificationCData.Ntlm:
                    result = CDataConstantesConnexion.Ntlm;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.ClientCredentials:
                    result = CDataConstantesConnexion.OAuth20;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.OAuth20:
                    result = CDataConstantesConnexion.OAuth20;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.OAuth20ConnectCloud:
                    result = CDataConstantesConnexion.OAuth20;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.BasicAuth:
                    result = CDataConstantesConnexion.Basic;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.Digest:
                    result = CDataConstantesConnexion.Digest;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.Aucun:
                    result = string.Empty;
                    break;
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Order of entries: base pairs, then scheme, then the encoded URI, then the model parameter.
    /// </summary>
    protected override string ToConnexionString()
    {
        var parametreCons = CreerBaseConnexionString();

        // The scheme comes from AuthScheme, with "None" when no authentication is chosen.
        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.AUTH_SCHEMA, string.IsNullOrEmpty(AuthScheme) ? "None" : AuthScheme);
        // URI and suffix are joined before encoding, so the suffix is encoded with the same path
        // rules as the base URI.
        string encodedUrlPath = HttpUtility.UrlPathEncode(URI + ComplementURL);
        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.URI, encodedUrlPath);
        if (!StringHelper.IsStringNullOrEmpty(ParametreModele))
        {
            ConnectionStringHelper.AddOrReplaceParametre(parametreCons, ParametreModele);
        }

        return ConnectionStringHelper.ToConnexionString(parametreCons);
    }

    /// <summary>
    /// Nothing is written when the dictionary is empty, so no list group exists for Charger to
    /// find. Each pair becomes a child group holding a key entry and a value entry.
    /// </summary>
    private void EnregistrerAdditionnalUrl(
        GroupePersistantDico groupe,
        EnumEnregistrerArgs args)
    {
        if (AdditionalParametres.Any())
        {
            var listParam = groupe.AjouterGroupeList(CDataConstantesEnregistrement.ADDITIONAL_URL_LIST, AdditionalParametres.Count);
            foreach (var ettiquettesContenu in AdditionalParametres)
            {
                var dico = listParam.AjouterGroupe(CDataConstantesEnregistrement.PARAM_LIST);
                dico.AjouterValeur(ettiquettesContenu.Key, CDataConstantesEnregistrement.ADDITIONAL_URL_LIST_KEY);
                dico.AjouterValeur(ettiquettesContenu.Value, CDataConstantesEnregistrement.ADDITIONAL_URL_LIST_VALUE);
            }
        }
    }

    /// <summary>
    /// Entries are added to the existing dictionary rather than replacing it. Duplicate keys keep
    /// the first value found through TryAdd. A pair whose key is missing or empty is dropped, while
    /// a missing value is stored as null. The result is always a new RetourAvecListErreur.
    /// </summary>
    private RetourAvecListErreur ChargerAdditionnalUrl(
        GroupePersistantDico groupe,
        EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        if (groupe.GetGroupeListAndRemove(CDataConstantesEnregistrement.ADDITIONAL_URL_LIST) is { } listParam)
        {
            foreach (var dico in listParam.OfType<GroupePersistantDico>())
            {
                string key = null;
                string value = null;
                // A key that is present but null passes this check, and it is rejected later by
                // the IsNullOrEmpty test.
                if (dico.GetDonneeAndRemove(CDataConstantesEnregistrement.ADDITIONAL_URL_LIST_KEY) is ProprieteString donneeId && string.Empty != donneeId.Valeur)
                {
                    key = donneeId.Valeur;
                }

                if (dico.GetDonneeAndRemove(CDataConstantesEnregistrement.ADDITIONAL_URL_LIST_VALUE) is ProprieteString donnee)
                {
                    value = donnee.Valeur;
                }

                if (!string.IsNullOrEmpty(key))
                {
                    AdditionalParametres.TryAdd(key, value);
                }
            }
        }

        return new RetourAvecListErreur();
    }

    /// <summary>
    /// Clearing first makes the target hold exactly the source's pairs. The target keeps its own
    /// dictionary instance, so the two objects never share it.
    /// </summary>
    private void CopyAdditionnalUrl(BaseDeDonneeCDataRest dbRest, CopyArgs copyArgs)
    {
        AdditionalParametres.Clear();
        foreach (var ettiquettesContenu in dbRest.AdditionalParametres)
        {
            AdditionalParametres.TryAdd(ettiquettesContenu.Key, ettiquettesContenu.Value);
        }
    }

    #endregion

    #region ICopyable implementation

    public override ICopyable CreerInstance()
    {
        return new BaseDeDonneeCDataRest();
    }

    #endregion

    #region IEnregistrable implementation

    /// <summary>
    /// A failed base load is returned as is. Missing entries for URI, suffix and model parameter
    /// become empty strings. Any error from loading the additional parameters is added to the
    /// returned result.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        var retourBases = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBases.IsOperationReussie)
        {
            return retourBases;
        }

        URI = groupe.GetProprieteAndRemove(CDataConstantesEnregistrement.URI, null, string.Empty);
        ComplementURL = groupe.GetProprieteAndRemove(CDataConstantesEnregistrement.ADDITIONAL_URL, null, string.Empty);
        ParametreModele = groupe.GetProprieteAndRemove(CDataConstantesEnregistrement.PARAMETRE_MODELE, null, string.Empty);
        var retourAdditionnalUrl = ChargerAdditionnalUrl(groupe, args, isChargerDepuisGray);
        if (!retourAdditionnalUrl.IsOperationReussie)
        {
            retour.AddRange(retourAdditionnalUrl);
        }

        return retour;
    }

    /// <summary>
    /// ParametreModele is saved only when not empty, and a missing entry loads back as an empty
    /// string.
    /// </summary>
    public override void Enregistrer(
        GroupePersistantDico groupe,
        EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(URI, CDataConstantesEnregistrement.URI);
        groupe.AjouterValeur(ComplementURL, CDataConstantesEnregistrement.ADDITIONAL_URL);
        if (!StringHelper.IsStringNullOrEmpty(ParametreModele))
        {
            groupe.AjouterValeur(ParametreModele, CDataConstantesEnregistrement.PARAMETRE_MODELE);
        }

        EnregistrerAdditionnalUrl(groupe, args);
    }

    #endregion

    #region ICopyable implementation

    /// <summary>
    /// The base copy runs before the type check, so a source of the wrong type leaves base state
    /// already overwritten when the exception is thrown.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        var elt = elementACopier as BaseDeDonneeCDataRest;

        if (elt == null)
        {
            throw new InterneException("l'element a copier est de type : " + elementACopier.GetType() + " il devait etre du même type que : " + GetType());
        }

        URI = elt.URI;
        ComplementURL = elt.ComplementURL;
        ParametreModele = elt.ParametreModele;
        CopyAdditionnalUrl(elt, copyArgs);
    }

    #endregion

    #region IInitialisable implementation

    /// <summary>
    /// Sets empty strings and a new empty dictionary.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        URI = string.Empty;
        ComplementURL = string.Empty;
        ParametreModele = string.Empty;
        AdditionalParametres = new Dictionary<string, string>();
    }

    #endregion

    #region ICle implementation

    public override string Cle => CDataConstantesEnregistrement.CLE_DATA_BASE_REST;

    #endregion
}
