using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Struct;

/// <summary>
/// Exécution pour classeur Excel : le requêteur Excel lit le classeur par le lecteur Excel de l'exécution fichier.
/// </summary>
internal sealed class ExcelExecutionEngine : ExecutionFichierBase
{
    public ExcelExecutionEngine(ConfigurationFichier configuration, GestionnaireFichierSource gestionnaire, IIdentifiantConnexion identifiant, string nomFichier, string nomDossierDataUnique, TimeSpan timeOut)
        : base(configuration, gestionnaire, null, identifiant, nomFichier, nomDossierDataUnique, timeOut)
    {
    }

    private ExcelFileReader Lecteur => (ExcelFileReader)GetProcessor();

    internal void InitialiserRequete() => ResetEtat();

    internal void SetEtatExecutionGenerationEnregistrement(EnumEtatExecution etatExecution) => SetEtat(etatExecution);

    internal RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RequeteExcelsynchrone(ModeleFichier modele, List<Champ> champs) => LoadEnregistrements(modele, champs);

    internal RetourAvecErreur<List<List<object>>> GetTableDonneeDepuisCache() => GetRows();

    internal RetourAvecErreur<int> CountValeur() => GetCount();

    /// <summary>Les noms des colonnes : la ligne d'entête du classeur.</summary>
    internal List<string> GetFirstEnregistrement() => Lecteur.GetEntetes();

    internal RetourAvecErreur<List<Zone>> GetListeFeuillesZones(bool isUniquementZone) => Lecteur.GetFeuillesZones(isUniquementZone);

    internal RetourAvecErreur<List<object>> GetListeFeuillesZones(string nomZone) => Lecteur.GetValeursZone(nomZone);

    internal RetourAvecErreur<bool> GetIsFeuilleExiste(string nomFeuille) => Lecteur.IsFeuilleExiste(nomFeuille);

    internal RetourAvecErreur<InfoGetDonnees> GetTableDonnee() => GetInfoDonnees();

    internal RetourAvecErreur<List<Champ>> GetColonnes(GroupePersistantBinaire gTable) => LoadChamps(gTable);

    internal bool GetIsFichierSourceIdentique(ModeleFichier modele) => ValiderModele(modele);

    internal Task<IRetourAvecErreur> GetCheminAbsoluConnexion() => TesterConnexion();
}
