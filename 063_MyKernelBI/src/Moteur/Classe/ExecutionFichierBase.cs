using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.IO;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Picks how a file is fetched (local, drives or web service) and how it is parsed (Excel, text or
/// XML/JSON) from the configuration.
/// </summary>
public abstract partial class ExecutionFichierBase : IExecutionFichier, IDisposable
{
    volatile EnumEtatExecution _etatExecution;

    string _infoDossierDataUnique = String.Empty;

    readonly string _nomConfiguration;

    /// <summary>
    /// Number of lines read ahead of time.
    /// </summary>
    public const int NB_LIGNES_PRECHARGEES = 15;

    readonly List<string> _listEnteteSpecifique;

    readonly TraitementFichierBase _traitementFichier;

    protected readonly RecuperationFichierBase _RecuperationFichier;

    protected ExecutionFichierBase(ConfigurationFichier configuration, GestionnaireFichierSource gestionnaire, ConnexionWebService connexionWebService, IIdentifiantConnexion identifiantConnexion, String nomProjet, String nomDossierDataUnique, TimeSpan timeOut)
    {
        _nomConfiguration = nomProjet;
        if (configuration != null)
        {
            // With local access and a source that is neither MyBI nor Drives, no fetcher is set
            // here and GetStream would fail unless a web service connection is given.
            if (configuration.AccesFichier is AccesLocal)
            {
                if (gestionnaire.Source == EnumSourceFichier.Local)
                {
                    _RecuperationFichier = new FichierRetrieval(configuration, gestionnaire, nomDossierDataUnique, identifiantConnexion);
                }
#if RECUPERATION_DRIVES
                else if (gestionnaire.Source == EnumSourceFichier.Drives)
                {
                    _RecuperationFichier = new RecuperationFichierLocalDrives(configuration, gestionnaire, ControleurServeurSecondaire.ServeurPrincipal);
                }
#endif

            }

            // An unknown structure type leaves the parser null unless a web service connection
            // supplies the default one below.
            switch (configuration.StructureFichier)
            {
                case StructureExcel structureFichierExcel:
                    _traitementFichier = new ExcelFileReader(structureFichierExcel, this);
                    break;
                case StructureTexte structureTexteFichier:
                    _traitementFichier = new TraitementTexte(structureTexteFichier, this);
                    break;
                case StructureXMLJson structureWebService:
                    // The XML/JSON parser reports header info through SetInfoEntete, and the web
                    // service fetcher reads it back through GetInfoDossierDataUnique.
                    _traitementFichier = new TraitementXMLJson(structureWebService, (AccesWebServiceModele)configuration.AccesFichier, this, SetInfoEntete);
                    break;
            }
        }
        // A web service connection always replaces any local fetcher chosen above.
        if(connexionWebService != null)
        {
            _RecuperationFichier = new RecuperationWebService(configuration, connexionWebService, timeOut, GetInfoDossierDataUnique);
            // Gives a parser with no structure or access and a header callback that does nothing,
            // so web service runs still have a processor.
            if (_traitementFichier == null)
                _traitementFichier = new TraitementXMLJson(null, null, this, _ => { });
        }
	
        _listEnteteSpecifique = new List<String>();
        // A new execution starts in the finished state, not running.
        _etatExecution = EnumEtatExecution.Termine;
    }

    internal static ExecutionFichierBase CreateExecution(ConfigurationFichier config, GestionnaireFichierSource gestionnaire,
        ConnexionWebService connexionWebService, IIdentifiantConnexion identifiantConnexion, String nomFichierjson, String nomDossierDataUnique, TimeSpan timeOut) =>
        config.TypeStructure switch
    {
        EnumStructure.Excel => new ExcelExecutionEngine(config, gestionnaire, identifiantConnexion, nomFichierjson, nomDossierDataUnique, timeOut),
        EnumStructure.Texte => new FileExecution(config, gestionnaire, identifiantConnexion, nomFichierjson, nomDossierDataUnique, timeOut),
        EnumStructure.XmlJson => new FileExecutor(config, gestionnaire, connexionWebService, identifiantConnexion, nomFichierjson, nomDossierDataUnique, timeOut),
        _ => throw new ArgumentOutOfRangeException(nameof(config), config, null)
    };

    public string NomConfiguration => _nomConfiguration;

    internal List<String> GetJournal() => _listEnteteSpecifique;

    internal TraitementFichierBase GetProcessor() => _traitementFichier;

    public IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> GetStream()
    {
        if (Diagnostics.IsLogCacheFichier)
        {
            Journal.EcrireJournal(nameof(GetStream), EnumLog.GC);
        }
        return _RecuperationFichier.GetStream(_traitementFichier.CanStreamResults());
    }

    /// <summary>
    /// Index -1 asks for the info without naming a particular position.
    /// </summary>
    internal RetourAvecErreur<InfoGetDonnees> GetInfoDonnees() => _traitementFichier.GetInfoAt(-1);

    internal RetourAvecErreur<List<List<object>>> GetRows() => _traitementFichier.ReadAllRows();

    internal RetourAvecErreur<int> GetCount() => _traitementFichier.CountRows();

    internal void SetEtat(EnumEtatExecution etatExecution) => _etatExecution = etatExecution;

    internal void ResetEtat() => SetEtat(EnumEtatExecution.Termine);

    internal RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> LoadEnregistrements(ModeleFichier modeleFichier, IReadOnlyList<Champ> champs)
        => _traitementFichier.GetListEnregistrement(champs, GetEtatExecution, modeleFichier, -1);

    /// <summary>
    /// The columns are read from the file first; a failed read means the model is rejected without
    /// being applied.
    /// </summary>
    internal bool ValiderModele(ModeleFichier modeleFichier)
    {
        RetourAvecErreur<List<Champ>> charger = LoadChamps(null);
        if (!charger.IsOperationReussie)
            return false;

	    return _traitementFichier.AppliquerModele(charger.Retour, modeleFichier);
    }

    internal RetourAvecErreur<List<Champ>> LoadChamps(GroupePersistantBinaire? groupeChamp)
    {
        Table table = new Table("Table");
        // With no stored field group, columns are read against an empty table.
        if (groupeChamp.HasValue)
            table.Charger(groupeChamp.Value, EnumEnregistrerArgs.Liste, false);
        return _traitementFichier.ReadColumns(table);
    }

    /// <summary>
    /// Only the fetcher is released; the parser is not disposed here.
    /// </summary>
    public void Dispose()
    {
        _RecuperationFichier?.Dispose();
    }
    private void SetInfoEntete(string infoEntete)
    {
       _infoDossierDataUnique = infoEntete;
    }

    private string GetInfoDossierDataUnique()
    {
        return _infoDossierDataUnique;
    }
    private EnumEtatExecution GetEtatExecution() => _etatExecution;
}
