/*
 * Describes a REST data model: it holds connection parameters, RSD definitions, the data format
 * and pagination settings, and writes them as a connection string and RSD mappings onto a cloned
 * BaseDeDonneeCDataRest before a request. Initialiser sets the defaults, Charger reads the
 * properties back from a GroupePersistantDico, Enregistrer writes them, and Copy takes them from
 * another ModeleRest. These four list the same properties with matching defaults: JSON format,
 * automatic RSD mode, no pagination and page size 1. The connection parameters are kept as a
 * collection and turned into a string with ToConnexionString when they are saved or copied.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Diagnostics;
using System.Reflection;
using System.Web;

namespace MyKernel.BI.BI.Classe;

[DebuggerDisplay("Nom = {Nom} - {IdInstance}")]
[ClasseAutomatized(HasPreCharger = true, HasPreCopy = true, HasPostEnregistrer = true)]
public sealed class ModeleRest : Modele, ICopyable, IEnregistrable
{
    #region Constructeurs
    /// <summary>
    /// Used by CreerInstance, so a copy target starts with the class name as its name and no
    /// parent.
    /// </summary>
    private ModeleRest()
        : this(nameof(ModeleRest), null, false)
    {
    }

    public ModeleRest(string nom, Dossier? parent)
        : this(nom, parent, false)
    {
    }

    public ModeleRest(string nom, Dossier? parent, bool isBuilderAndCo)
        : base(nom, parent, isBuilderAndCo)
    {
        // Builder-and-co models load only the probe (SondeSeulement); all other models load all
        // data.
        ChargementETL = _IsBuilderAndCo ? EnumChargementETL.SondeSeulement : EnumChargementETL.ToutesDonnees;
    }

    #endregion

    #region Proprietes
    #region Communes aux autres modèles
        #region Connexion
    /// <summary>
    /// Each entry with a label is written into the request connection string by
    /// CompleterBaseDeDonneeClonedPourRequete.
    /// </summary>
    [ProprieteAutomatized(Cle = "ParametreSupplementaire", ValeurParDefaut = "$g => new ParametreSupplementaireCData()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<ParametreSupplementaireCData> ParametreSupplementaireConnecString { get; set; } = default!;
        #endregion Connexion
    #endregion Communes aux autres modèles

    #region Uniques à ce modèle

    #region Pagination
    [ProprieteAutomatized(Cle = "Pagination", ValeurParDefaut = EnumPaginationCData.Aucun)]
    public EnumPaginationCData TypePagination { get; set; }

    public bool IsPagingEnable => TypePagination != EnumPaginationCData.Aucun;
    #endregion Pagination

        #region Pagination Personnalisée

        [ProprieteAutomatized(Cle = "CustomPaginationParametre", ValeurParDefaut = "$g => new ParametreSupplementaireCData()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<ParametreSupplementaireCData> ParametrePaginationPersonnalise { get; set; } = default!;
        #endregion Pagination Personnalisée

    /// <summary>
    ///     Ajoute à la base de donnée clonée passé en paramètre la connexion et le RSD desguisé en xml, utilisé pour la
    ///     recupération de liste de données ou le mappage
    /// </summary>
    public void CompleterBaseDeDonneeClonedPourRequete(BaseDeDonneeCDataRest baseDeDonneeCloned, bool isCreationRsd, bool isVoirDonneeBruteREST)
    {
        // Parameters are gathered as key/value pairs from several sources and turned into a single
        // string once all of them are added.
        List<(string Cle, string Valeur)> keyValuesConnection = new();
        // Format and identifier are added first and skipped when empty; the labelled extra
        // parameters are added after them through AddOrReplaceParametre.
        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(keyValuesConnection, ConnectionStringInfo.Format, EnumFormatDonneeRESTHelper.GetLibelle(Format));


        ConnectionStringHelper.AddOrReplaceParametreIfNotEmpty(keyValuesConnection, ConnectionStringInfo.Identifiant, Identifiant);

        if(IsRsdModeAuto && isCreationRsd)
        {
            // With no RSD the model's own name is used, and with one RSD that RSD's name, e.g.
            // ListRsd = [Clients] gives "Clients". With two or more, rsdFrom stays empty and no
            // page-size sub-parameter is written.
            string rsdFrom = ListRsd.Count switch
            {
                0 => Nom,
                1 => ListRsd[0].Nom,
                _ => string.Empty
            };

            // In this branch UsePagination is set to CUSTOM whatever the RSD count, even when
            // rsdFrom ends up empty.
            ConnectionStringHelper.AddOrReplaceParametre(keyValuesConnection, ConnectionStringInfo.UsePagination, "CUSTOM");

            if (rsdFrom != string.Empty)
            {
                ConnectionStringHelper.AddOrReplaceSousParametre(keyValuesConnection, ConnectionStringInfo.Pagination, ConnectionStringInfo.Pagesizeparam, rsdFrom);
            }
        }

        foreach (ParametreSupplementaireCData parametre in ParametreSupplementaireConnecString)
        {
            string? valeur = parametre.RecupererValeurParametre();
            // Parameters without a label are dropped; the value is read before the check but used
            // only for labelled ones.
            if (!parametre.Libelle!.IsStringNullOrEmpty())
            {
                // Only the Url parameter goes through HttpUtility.UrlPathEncode, so a space in it
                // becomes %20; other values are added as returned.
                if(parametre.Libelle == ConnectionStringInfo.Url)
                {
                    ConnectionStringHelper.AddOrReplaceParametre(keyValuesConnection, parametre.Libelle!, HttpUtility.UrlPathEncode(valeur));
                }
                else
                {
                    ConnectionStringHelper.AddOrReplaceParametre(keyValuesConnection, parametre.Libelle!, valeur);
                }
            }
        }

        baseDeDonneeCloned.ParametresConnexionsString = ConnectionStringHelper.ToConnexionString(keyValuesConnection);
        baseDeDonneeCloned.ComplementURL = ComplementURL;
        // The raw-data view ignores the model's own RSDs and maps the embedded category RSD
        // against the connection string just built.
        if (isVoirDonneeBruteREST)
        {
            baseDeDonneeCloned.ResumeRsd = RsdEditionHelper.CreerRsdMapping(baseDeDonneeCloned, GetRsdPourCategorie(), baseDeDonneeCloned.ParametresConnexionsString);
        }
        else
        {
            if (!IsRsdModeAuto)
            {
                //Si RSD Manuel : on prend le RSD déclaré
                Dictionary<string, string> rsdManuelPourTestConnection = new();
                // Keys are RSD names, so Dictionary.Add throws ArgumentException if two RSDs share
                // a name.
                ListRsd.ForEach(rsd => rsdManuelPourTestConnection.Add($"{rsd.Nom}", $"{RsdEditionHelper.CreerRsdMapping(rsd, baseDeDonneeCloned.ParametresConnexionsString)}"));
                baseDeDonneeCloned.ResumeRsd = rsdManuelPourTestConnection;
            }
            else
            {
                // In automatic mode ResumeRsd keeps whatever the clone already had when there are
                // no RSDs yet or an RSD is being created.
                if (ListRsd.Any() && !isCreationRsd)
                {
                    if (IsPagingEnable)
                    {
                        // With pagination on, one mapping is built from the whole model instead of
                        // one entry per RSD.
                        baseDeDonneeCloned.ResumeRsd = RsdEditionHelper.CreerRsdMapping(this);
                    }
                    else
                    {
                        Dictionary<string, string> rsdAutoPourTestConnection = new();
                        ListRsd.ForEach(rsd => rsdAutoPourTestConnection.Add($"{rsd.Nom}", $"{RsdEditionHelper.CreerRsdMapping(rsd, baseDeDonneeCloned.ParametresConnexionsString)}"));
                        baseDeDonneeCloned.ResumeRsd = rsdAutoPourTestConnection;
                    } 
                }
            }
        }
    }
    #endregion Uniques à ce modèle
    #endregion Proprietes

    #region CloneDeBase
    public override bool IsModeleMySystem => true;

    public override string Cle => "Modele";

    public override EnumTypeModele GetTypeModele()
    {
        return EnumTypeModele.Rest;
    }

    /// <summary>
    /// Reads the embedded category RSD resource. If the resource is not found the stream is null
    /// and the StreamReader constructor throws ArgumentNullException.
    /// </summary>
    private static RsdCDataRest GetRsdPourCategorie()
    {
        using Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MyKernel.BI.Resources.RestRsd_CategorieBase.xml");
        using StreamReader reader = new(stream);
        return new RsdCDataRest(WebDataRsdConstante.RsdInfo_ModeleCDATAREST, reader.ReadToEnd());
    }

    /// <summary>
    /// Same reading pattern as GetRsdPourCategorie, but public and labelled with the
    /// Correspondances constant.
    /// </summary>
    public static RsdCDataRest GetDefaultRsd()
    {
        using Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MyKernel.BI.Resources.RestRsdDefault.xml");
        using StreamReader reader = new(stream);
        return new RsdCDataRest(WebDataRsdConstante.RsdInfo_Correspondances, reader.ReadToEnd());
    }
    #endregion CloneDeBase

    #region BaseDeDonnées
    #region Connection String
    /// <summary>
    /// Removes the stored connection string from the group and merges its ';'-separated parameters
    /// into ParametresConnexionsString; it always reports success.
    /// </summary>
    private RetourAvecErreur Charger(GroupePersistantDico a)
    {
        string connectionString = a.GetProprieteAndRemove<string>(s => s.ParametresConnexionsString, true);
        ConnectionStringHelper.AddOrReplaceParametre(ParametresConnexionsString, connectionString, ';');
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Passes through the source's serialized string into SetParametres on this model's own
    /// collection, so the two models do not share the collection reference.
    /// </summary>
    private void Copy(ModeleRest source)
    {
        ConnectionStringHelper.SetParametres(ParametresConnexionsString, ConnectionStringHelper.ToConnexionString(source.ParametresConnexionsString));
    }

    /// <summary>
    /// Writes the whole parameter collection as one serialized string under the
    /// ParametresConnexionsString property.
    /// </summary>
    private void Enregistrer(GroupePersistantDico a)
    {
        a.AjouterValeur(ConnectionStringHelper.ToConnexionString(ParametresConnexionsString), s => s.ParametresConnexionsString);
    }
    #endregion Connection String
    #endregion BaseDeDonnées

    #region ICopyable
    public override ICopyable CreerInstance()
    {
        return new ModeleRest();
    }
    #endregion ICopyable

    #region IEnregistrable
    /// <summary>
    /// The base load runs first and its failure is returned as is; a connection-string failure
    /// stops loading with only that error. List errors are collected but do not stop the remaining
    /// properties from loading. Missing values fall back to JSON, automatic RSD mode, no pagination
    /// and page size 1, the same values Initialiser sets.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new();
        RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }
        RetourAvecErreur retourBDD = Charger(groupe);

        if (!retourBDD.IsOperationReussie)
        {
            retour.Add(retourBDD);
            return retour;
        }

        ComplementURL = groupe.GetProprieteAndRemove<string>(s => s.ComplementURL, true);

        retour.AddRange(groupe.GetListAndRemove(ParametreSupplementaireConnecString, isChargerDepuisGray, args, m => m.ParametreSupplementaireConnecString, null, d => new ParametreSupplementaireCData(d)));
        retour.AddRange(groupe.GetListAndRemove(ListRsd, isChargerDepuisGray, args, l => l.ListRsd, null, dico => new RsdCDataRest(dico)));
        
        
        Format = groupe.GetProprieteAndRemove(s => s.Format, true, EnumFormatDonneeREST.JSON);
        IsRsdModeAuto = groupe.GetProprieteAndRemove(s => s.IsRsdModeAuto, true, true);

        TypePagination = groupe.GetProprieteAndRemove(pol => pol.TypePagination, true, EnumPaginationCData.Aucun);
        Pageoffsetparam = groupe.GetProprieteAndRemove<string>(s => s.Pageoffsetparam, true);
        Pagesizeparam = groupe.GetProprieteAndRemove<string>(s => s.Pagesizeparam, true);
        Pagenumberparam = groupe.GetProprieteAndRemove<string>(s => s.Pagenumberparam, true);
        Pagesize = groupe.GetProprieteAndRemove(s => s.Pagesize, true, 1);
        Pageurlpath = groupe.GetProprieteAndRemove<string>(s => s.Pageurlpath, true);

        retour.AddRange(groupe.GetListAndRemove(ParametrePaginationPersonnalise, isChargerDepuisGray, args, m => m.ParametrePaginationPersonnalise, null, d => new ParametreSupplementaireCData(d)));

        return retour;
    }

    /// <summary>
    /// Writes the properties Charger reads, passing the same defaults as the third argument. The
    /// serialized connection string is added last by the private overload.
    /// </summary>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(ComplementURL, l => l.ComplementURL, string.Empty);
        groupe.AjouterFromList(args, ParametreSupplementaireConnecString, f => f.ParametreSupplementaireConnecString);
        groupe.AjouterFromList(args, ListRsd, f => f.ListRsd);
        groupe.AjouterValeur(Format, f => f.Format, EnumFormatDonneeREST.JSON);
        groupe.AjouterValeur(IsRsdModeAuto, f => f.IsRsdModeAuto, true);

        groupe.AjouterValeur(TypePagination, s => s.TypePagination, EnumPaginationCData.Aucun);
        groupe.AjouterValeur(Pageoffsetparam, s => s.Pageoffsetparam, string.Empty);
        groupe.AjouterValeur(Pagesizeparam, s => s.Pagesizeparam, string.Empty);
        groupe.AjouterValeur(Pagenumberparam, s => s.Pagenumberparam, string.Empty);
        groupe.AjouterValeur(Pagesize, s => s.Pagesize, 1);
        groupe.AjouterValeur(Pageurlpath, s => s.Pageurlpath, string.Empty);
        groupe.AjouterFromList(args, ParametrePaginationPersonnalise, f => f.ParametrePaginationPersonnalise);

        Enregistrer(groupe);
    }
    #endregion IEnregistrable

    #region ICopyable
    /// <summary>
    /// Base properties are copied before the type check, so a source of the wrong type throws
    /// InterneException after the base part has already been overwritten.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        if (elementACopier is not ModeleRest source)
        {
            throw new InterneException(
                "Il est impossible de copier les propriétés dont le type n'hérite pas de " + nameof(ModeleSql) +
                ". Type de l'objet à copier : " + elementACopier.GetType() + ". Type de l'objet actuel : " +
                GetType());
        }

        Copy(source);
        ComplementURL = source.ComplementURL;
        // Lists go through Cloneur.CopyList with the caller's copyArgs rather than taking over the
        // source's list object.
        Cloneur.CopyList(ParametreSupplementaireConnecString, source.ParametreSupplementaireConnecString, copyArgs, null);
        Cloneur.CopyList(ListRsd, source.ListRsd, copyArgs, null);

        Format = source.Format; 
        IsRsdModeAuto = source.IsRsdModeAuto;

        TypePagination = source.TypePagination;
        Pageoffsetparam = source.Pageoffsetparam;
        Pagesizeparam = source.Pagesizeparam;
        Pagenumberparam = source.Pagenumberparam;
        Pagesize = source.Pagesize;
        Pageurlpath = source.Pageurlpath;
        Cloneur.CopyList(ParametrePaginationPersonnalise, source.ParametrePaginationPersonnalise, copyArgs, null);
    }
    #endregion ICopyable

    /// <summary>
    /// Resets every REST-specific property. These defaults have to match those in Charger and
    /// Enregistrer, so that a new model agrees with one loaded from a group that lacks those keys.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        
        ParametresConnexionsString = new();
        ComplementURL = string.Empty;
        ParametreSupplementaireConnecString = new();
        ListRsd = new();

        Format = EnumFormatDonneeREST.JSON;
        IsRsdModeAuto = true;

        TypePagination = EnumPaginationCData.Aucun;
        Pageoffsetparam = string.Empty;
        Pagesizeparam = string.Empty;
        Pagenumberparam = string.Empty;
        Pagesize = 1;
        Pageurlpath = string.Empty;
        ParametrePaginationPersonnalise = new();
    }
}
