/*
 * Adapts the generic requeteur client contract to an Excel workbook source, forwarding each member
 * to an IRequeteurExcelSimple chosen once in the constructor. Query parameters arrive as an
 * IParametreRequeteur, are cast to the Excel parameter type and serialized into
 * GroupePersistantBinaire groups before being handed over. Reads, counts, column lists and
 * connection tests return the delegate's results unchanged. The workbook-specific queries for
 * sheets, zones and cell data use the same delegate, so the constructor's choice governs all of
 * them.
 */
namespace MyKernel.BI.Service.Requeteur;

#region Using Directives
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Fabrique;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Struct;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
#endregion Using Directives

/// <summary>
/// Requeteur vers Excel
/// </summary>
public sealed class RequeteurClientExcel : RequeteurClientBase
{
    #region Fields
    /// <summary>
    /// Single delegate for every operation; assigned once in the constructor and never replaced.
    /// </summary>
    private readonly IRequeteurExcelSimple requeteurExcel;
    #endregion Fields

    #region Constructor
    public RequeteurClientExcel(ConfigurationServeur configuration, TimeSpan? timeOut)
    {
        // A missing configuration or the local query-engine diagnostic switch selects a directly
        // constructed RequeteurExcel, and timeOut is then unused; otherwise the factory builds the
        // requeteur from the server configuration and the timeout.
        if (configuration == null || Diagnostics.IsMoteurRequetageLocal)
            this.requeteurExcel = new RequeteurExcel();
        else
            this.requeteurExcel = FabriqueRequeteurExcelSimple.Fabriquer(configuration, timeOut);
    }
    #endregion Constructor

    #region Public Methods
    public override RetourAvecErreur InitialiserRequete(IParametreRequeteur parametre)
    {
        // The cast throws InvalidCastException if a parameter of another requeteur type is passed,
        // so this client must be paired with ParametreRequeteurExcel.
        ParametreRequeteurExcel parametreExcel = (ParametreRequeteurExcel)parametre;
        // Each field is serialized with its identifier and persistence data; an empty field list
        // gives an empty list rather than null.
        List<GroupePersistantBinaire> gChamps = parametreExcel.GetChamps().Select(e => e.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance)).ToList();
        
        // The file manager, model and connection identifier are serialized the same way and passed
        // with the fields, in that order.
        return 
            this.requeteurExcel.InitialiserRequete(parametreExcel.GetGestionnaireFichier().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        parametreExcel.GetModele().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        parametreExcel.GetIdentifiantConnexion().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        gChamps);
    }


    public override RetourAvecErreur InitialiserRequetePourConfiguration(IParametreRequeteur parametre)
    {
        ParametreRequeteurExcel parametreExcel = (ParametreRequeteurExcel)parametre;
        // Unlike InitialiserRequete, fields here use EnregistrerSimplement, while the other three
        // objects keep the full identifier-and-persistence serialization.
        List<GroupePersistantBinaire> gChamps = parametreExcel.GetChamps().Select(e => e.EnregistrerSimplement()).ToList();

        return
            this.requeteurExcel.InitialiserRequetePourConfiguration(parametreExcel.GetGestionnaireFichier().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         parametreExcel.GetModele().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         parametreExcel.GetIdentifiantConnexion().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         gChamps);
    }

    public override RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
                                                          => this.requeteurExcel.GetTableauDonneePrecharged();

    public override System.Collections.Generic.IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement()
    {
        return this.requeteurExcel.EnumererEnregistrement();
    }

    /// <summary>
    /// The zoom line count is whatever the delegate's CountValeur reports.
    /// </summary>
    public override RetourAvecErreur<int> NombreLignesZoom() 
                                                           => this.requeteurExcel.CountValeur();

    internal override RetourAvecErreur<List<string>> Colonnes() => this.requeteurExcel.Colonnes();

    protected override void FermerConnexion()
    {
        // Null-conditional, so closing does not throw when there is no delegate; the close result
        // is discarded.
        this.requeteurExcel?.FermerConnexion();
    }

    protected override RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
                                                                                 => this.requeteurExcel.CreerChampsSource(gTable);

    public override Task<MyException.FW.Interface.IRetourAvecErreur> TesterConnexion() => this.requeteurExcel.TesterConnexion();
    #endregion Public Methods

    #region Méthodes Publics

    public RetourAvecErreur<List<Zone>> GetFeuillesEtZones(bool isUniquementZone)
                                     => this.requeteurExcel.GetFeuillesEtZones(isUniquementZone);

    public RetourAvecErreur<List<object>> RecupererValeursZone(string nomZone)
                                   => this.requeteurExcel.RecupererValeursZone(nomZone);

    /// <summary>
    /// Gives the delegate's existence check as a success or failure result rather than as a bool
    /// value.
    /// </summary>
    public RetourAvecErreur FeuilleExiste(string nomFeuille)
    {
        return this.requeteurExcel.IsFeuilleExiste(nomFeuille);
    }

    public RetourAvecErreur<InfoGetDonneesExcel> GetDonnees(string cheminCellule, int noPremiereLigne)
                                  => this.requeteurExcel.GetDonnees(cheminCellule, noPremiereLigne);


    /// <summary>
    /// Whether the source file is unchanged is decided by the delegate, not by this client.
    /// </summary>
    public override RetourAvecErreur<bool> IsFichierSourceIdentique() => this.requeteurExcel.IsFichierSourceIdentique();
    #endregion Méthodes Publics
}
