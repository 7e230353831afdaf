/*
 * Describes a CData connection that goes through Connect Cloud, holding a list of data source
 * names, the selected data source and a connection type on top of the shared CData base.
 * ToConnexionString turns these, plus the inherited OAuth settings and extra parameters, into an
 * ordered list of code/value pairs and formats it. Charger and Enregistrer read and write the
 * three properties under the same persistence keys after the base has handled its own. Copy copies
 * them after the base. CreerInstance builds a blank instance through the private constructor,
 * which relies on Initialiser for non-null defaults.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "CDataDataBaseConnectCloud")]
public sealed class BaseDeDonneeCDataConnectCloud : BaseDeDonneeCDataBase, ICopyable, IEnregistrable
{
    #region Constructeurs

    /// <summary>
    /// Reached only through CreerInstance; Initialiser must run here so DataSourceListe exists
    /// before Charger fills it in place.
    /// </summary>
    private BaseDeDonneeCDataConnectCloud()
    {
        Initialiser();
    }

    public BaseDeDonneeCDataConnectCloud(string nom)
        : base(nom, EnumConnexion.CDataConnectCloud)
    {
        // Fixing this type makes AuthScheme return the OAuth 2.0 scheme and IsOAuth2 true until
        // the caller or a load changes it.
        TypeAuthentification = EnumTypeAuthentificationCData.OAuth20ConnectCloud;
    }
    #endregion

    #region Méthodes protégées

    /// <summary>
    /// Only OAuth20ConnectCloud yields a scheme; every other authentication type gives an empty
    /// string.
    /// </summary>
    public override string AuthScheme => TypeAuthentification == EnumTypeAuthentificationCData.OAuth20ConnectCloud
        ? CDataConstantesConnexion.OAuth20
        : string.Empty;

    /// <summary>
    /// The ternary gives the same value as the comparison alone.
    /// </summary>
    public override bool IsOAuth2 => TypeAuthentification == EnumTypeAuthentificationCData.OAuth20ConnectCloud ? true : false;

    #endregion

    #region Propriétés

    /// <summary>
    /// Charger fills this list in place rather than replacing it, so it must not be null when
    /// loading starts; Copy gives each copy its own new list.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "DataSourceNames",
        TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase
     )]
    public List<string> DataSourceListe
    {
        get;
        set;
    }

    /// <summary>
    /// Added to the connection string as the data source only when not null or empty.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "SelectedDataSourceName",
        ValeurParDefaut = ""
      )]
    public string NomDataSource
    {
        get;
        set;
    }

    /// <summary>
    /// Saved, loaded and copied, but not read when the connection string is built.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "ConnectionType",
        ValeurParDefaut = "$EnumTypeConnexionConnectCloud.Undefined$"
       )]
    public EnumTypeConnexionConnectCloud SourceDeDonneeConnectCloud
    {
        get;
        set;
    }

    #endregion

    #region Implementation abstract

    /// <summary>
    /// The fixed entries go in first: auth scheme, InitiateOAuth, settings location and data
    /// source. The OAuth extras are then added as sub-parameters and the generic extras as ordinary
    /// parameters. The extras are applied last, after the fixed entries. Extras whose label is
    /// blank or whitespace are skipped entirely.
    /// </summary>
    protected override string ToConnexionString()
    {

        var parametreCons = new List<(string Code, string Valeur)>();

        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.Auth_Schema, AuthScheme);
        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.Initiate_OAuth, InitiateOAuth);
        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.OAuth_Settings_Location, OAuthSettingsLocation);

        if (!StringHelper.IsStringNullOrEmpty(NomDataSource))
        {
            ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(parametreCons, CDataConstantesEnregistrement.Data_Source, NomDataSource);
        }

        // Maintenant, on ajoute les paramètres pour le type de OAuth
        foreach (var parametre in ParametreSupplementaireOAuthParams.Where(x => !string.IsNullOrWhiteSpace(x.Libelle)))
        {
            // The value comes from each parameter's own RecupererValeurParametre, not from a
            // stored field of this class.
            string valeur = parametre.RecupererValeurParametre();
            ConnectionStringHelper.AddOrReplaceSousParametre(parametreCons, parametre.Libelle, valeur);
        }

        foreach (var parametre in ParametreSupplementaireConnecString.Where(x => !string.IsNullOrWhiteSpace(x.Libelle)))
        {
            string valeur = parametre.RecupererValeurParametre();
            ConnectionStringHelper.AddOrReplaceParametre(parametreCons, parametre.Libelle, valeur);
        }

        return ConnectionStringHelper.ToConnexionString(parametreCons);
    }

    #endregion

    #region ICopyable implementation

    public override ICopyable CreerInstance()
    {
        return new BaseDeDonneeCDataConnectCloud();
    }
    #endregion

    #region IEnregistrable implementation

    /// <summary>
    /// If the base load fails, its result is returned unchanged and none of this class's properties
    /// are read. Each read uses an AndRemove call that takes the entry out of the group. A missing
    /// data source name becomes an empty string.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        var retourBases = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBases.IsOperationReussie)
        {
            return retourBases;
        }

        groupe.FillIListAndRemove(DataSourceListe, CDataConstantesEnregistrement.DataSourceListe);
        NomDataSource = groupe.GetProprieteAndRemove(CDataConstantesEnregistrement.NomDataSource, null, string.Empty);
        SourceDeDonneeConnectCloud = groupe.GetProprieteAndRemove<EnumTypeConnexionConnectCloud>(CDataConstantesEnregistrement.SourceDeDonneeConnectCloud);
        return retour;
    }

    /// <summary>
    /// Writes under the same keys that Charger reads, after the base entries.
    /// </summary>
    public override void Enregistrer(
        GroupePersistantDico groupe,
        EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterFromIList(DataSourceListe, CDataConstantesEnregistrement.DataSourceListe);
        groupe.AjouterValeur(NomDataSource, CDataConstantesEnregistrement.NomDataSource);
        groupe.AjouterValeur(SourceDeDonneeConnectCloud, CDataConstantesEnregistrement.SourceDeDonneeConnectCloud);
    }


    #endregion

    #region ICopyable implementation

    /// <summary>
    /// The base copy runs before the type check, so with a source of another type the base state is
    /// already overwritten when InterneException is thrown.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        var elt = elementACopier as BaseDeDonneeCDataConnectCloud;

        if (elt == null)
        {
            throw new InterneException("l'element a copier est de type : " + elementACopier.GetType() + " il devait etre du même type que : " + GetType());
        }

        // A new list is built so that the source and the copy never share one list instance.
        DataSourceListe = new List<string>(elt.DataSourceListe);
        NomDataSource = elt.NomDataSource;
        SourceDeDonneeConnectCloud = elt.SourceDeDonneeConnectCloud;
    }

    #endregion

    #region IInitialisable implementation

    /// <summary>
    /// Sets the defaults: an empty list, an empty name and the Undefined connection type.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        DataSourceListe = new List<string>();
        NomDataSource = string.Empty;
        SourceDeDonneeConnectCloud = EnumTypeConnexionConnectCloud.Undefined;
    }

    #endregion

    #region ICle implementation

    public override string Cle => CDataConstantesEnregistrement.CLE;

    #endregion
}
