/*
 * Connects the requeteur client contract to text file sources by forwarding each operation to an
 * IRequeteurTexteSimple selected in the constructor. Both initialisation methods cast the
 * parameter to the text type and fully serialize the file manager, model and connection
 * identifier, while fields use the simple serialization. They differ only in which delegate method
 * receives these values. The remaining members return the delegate's results, including raw-line
 * and table previews that take a row count.
 */
namespace MyKernel.BI.Service.Requeteur;

#region Using
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using MyKernel.BI.Service.Requeteur.Fabrique;
#endregion


/// <summary>
/// Requeteur Texte.
/// </summary>
public sealed class RequeteurClientTexte : RequeteurClientBase
{
    #region Fields
    /// <summary>
    /// Delegate for every operation; assigned once in the constructor.
    /// </summary>
    private readonly IRequeteurTexteSimple requeteurTexte;
    #endregion Fields

    /// <summary>Initializes a new instance of the <see cref="RequeteurClientTexte" /> class.</summary>
    public RequeteurClientTexte(ConfigurationServeur configuration, TimeSpan? timeOut)
    {
        // Without configuration, or with the local query-engine switch on, a RequeteurTexte is
        // constructed directly and timeOut is unused; otherwise the factory builds it from both.
        if (configuration == null || Diagnostics.IsMoteurRequetageLocal)
        {
            this.requeteurTexte = new RequeteurTexte();
        }
        else
        {
            this.requeteurTexte = FabriqueRequeteurTexteSimple.Fabriquer(configuration, timeOut);
        }
    }


    public override RetourAvecErreur InitialiserRequete(IParametreRequeteur parametre)
    {
        // A parameter of another requeteur type throws InvalidCastException here.
        var parametreTexte = (ParametreRequeteurTexte)parametre;
        // Fields use EnregistrerSimplement in both initialisation paths, unlike the Excel client,
        // whose execution path serializes fields in full.
        var gChamps = parametreTexte.GetChamps().Select(e => e.EnregistrerSimplement()).ToList();
        return 
            this.requeteurTexte.InitialiserRequete(parametreTexte.GetGestionnaireFichier().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        parametreTexte.GetModele().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        parametreTexte.GetIdentifiantConnexion().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                        gChamps
                                        );
    }


    /// <summary>
    /// Same arguments as InitialiserRequete, sent to the delegate's configuration entry point
    /// instead.
    /// </summary>
    public override RetourAvecErreur InitialiserRequetePourConfiguration(IParametreRequeteur parametre)
    {
        var parametreTexte = (ParametreRequeteurTexte)parametre;
        
        var gChamps = parametreTexte.GetChamps().Select(e => e.EnregistrerSimplement()).ToList();

        return
            this.requeteurTexte.InitialiserRequetePourConfiguration(parametreTexte.GetGestionnaireFichier().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         parametreTexte.GetModele().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         parametreTexte.GetIdentifiantConnexion().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                         gChamps);
    }

    #region GetDonnees
    public override RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
    {
        return this.requeteurTexte.GetTableauDonneePrecharged();
    }
    #endregion GetTableauDonnees

    #region GetEnregistrements
    public override IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement()
    {
        return this.requeteurTexte.EnumererEnregistrement();
    }

    public override RetourAvecErreur<int> NombreLignesZoom() 
                                                           => this.requeteurTexte.CountValeur();

    #endregion GetEnregistrements

    internal override RetourAvecErreur<List<string>> Colonnes()                => this.requeteurTexte.Colonnes();

    protected override void FermerConnexion()
    {
        // Null-conditional, so a missing delegate does not throw; the close result is discarded.
        this.requeteurTexte?.FermerConnexion();
    }

    protected override RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
                                                                                 => this.requeteurTexte.CreerChampsSource(gTable);

    /// <inheritdoc />
    public override async Task<MyException.FW.Interface.IRetourAvecErreur> TesterConnexion()
    {
        return await this.requeteurTexte.TesterConnexion();
    }

    /// <summary>
    /// Each entry is its own result, so callers must check the status of every line, not only the
    /// list.
    /// </summary>
    public List<RetourAvecErreur<List<string>>> GetLigneBrut(int nbRowsToDisplay)
                                 => this.requeteurTexte.GetLigneBrut(nbRowsToDisplay);

    /// <summary>
    /// nbRowsToDisplay is passed straight to the delegate, as in GetLigneBrut.
    /// </summary>
    public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
                                      => this.requeteurTexte.GetTableDonnee(nbRowsToDisplay);

    /// <summary>
    /// Unlike the SQL client, which always answers true, this asks the delegate.
    /// </summary>
    public override RetourAvecErreur<bool> IsFichierSourceIdentique()
                                                => this.requeteurTexte.IsFichierSourceIdentique();
}
