/*
 * Describes a CData OData connection that adds a single URL, stored under the URI key, to the
 * shared CData base. ToConnexionString starts from the base pairs and adds the URL. GetParametres
 * wraps that string in a one-entry dictionary. AuthScheme maps four authentication types to scheme
 * constants and gives an empty string for all others. Loading, saving, copying and initialising
 * each call the base first and then handle the URL.
 */
using System.Collections.Generic;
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
    Cle = "CDataDataBaseOData"
 )]
public sealed class BaseDeDonneeCDataOdata : BaseDeDonneeCDataBase, ICopyable, IEnregistrable
{
    #region Constructeurs

    /// <summary>
    /// Used only by CreerInstance; Initialiser gives URL an empty default before Copy or Charger
    /// run.
    /// </summary>
    private BaseDeDonneeCDataOdata()
    {
        Initialiser();
    }

    /// <summary>
    /// The connection type defaults to OData but can be overridden by the caller.
    /// </summary>
    public BaseDeDonneeCDataOdata(string nom, EnumConnexion typeConnexion = EnumConnexion.CDataOData) : base(nom, typeConnexion)
    {
    }

    #endregion

    #region Propriétés

    /// <summary>
    /// Persisted under the key URI, not under the property name.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "URI",
        ValeurParDefaut = ""
       )]
    public string URL
    {
        get;
        set;
    }

    #endregion

    #region Methodes protégées

    /// <summary>
    /// The connection string is rebuilt on every call, so the dictionary always reflects the
    /// current property values.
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
        return parameters;
    }

    /// <summary>
    /// Ntlm, OAuth20, BasicAuth and Digest each have their own scheme constant. Any other value,
    /// such as ClientCredentials or OAuth20ConnectCloud, gives an empty string.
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

                case MyEnum.EnumTypeAuthentificationCData.OAuth20:
                    result = CDataConstantesConnexion.OAuth20;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.BasicAuth:
                    result = CDataConstantesConnexion.Basic;
                    break;

                case MyEnum.EnumTypeAuthentificationCData.Digest:
                    result = CDataConstantesConnexion.Digest;
                    break;

                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// The URL is applied after the base pairs from CreerBaseConnexionString.
    /// </summary>
    protected override string ToConnexionString()
    {
        var parametreCons = CreerBaseConnexionString();

        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.URI, URL);
        return ConnectionStringHelper.ToConnexionString(parametreCons);
    }

    #endregion

    #region ICopyable implementation

    public override ICopyable CreerInstance()
    {
        return new BaseDeDonneeCDataOdata();
    }

    #endregion

    #region IEnregistrable implementation

    /// <summary>
    /// A failed base load is returned as is and URL is left untouched. A missing URI entry becomes
    /// an empty string.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        var retourBases = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBases.IsOperationReussie)
        {
            return retourBases;
        }

        URL = groupe.GetProprieteAndRemove(CDataConstantesEnregistrement.URI, null, string.Empty);
        return retour;
    }

    /// <summary>
    /// Writes the URL under the URI key, which is the same key Charger reads.
    /// </summary>
    public override void Enregistrer(
        GroupePersistantDico groupe,
        EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(URL, CDataConstantesEnregistrement.URI);
    }

    #endregion

    #region ICopyable implementation

    /// <summary>
    /// The base copy happens before the type check, so a source of the wrong type has already
    /// changed the base state when the exception is thrown.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        var elt = elementACopier as BaseDeDonneeCDataOdata;

        if (elt == null)
        {
            throw new InterneException("l'element a copier est de type : " + elementACopier.GetType() + " il devait etre du même type que : " + GetType());
        }

        URL = elt.URL;
    }

    #endregion

    #region IInitialisable implementation

    protected override void Initialiser()
    {
        base.Initialiser();
        URL = string.Empty;
    }

    #endregion

    #region ICle implementation

    public override string Cle => CDataConstantesEnregistrement.CLE_DATA_BASE_ODATA;

    #endregion
}
