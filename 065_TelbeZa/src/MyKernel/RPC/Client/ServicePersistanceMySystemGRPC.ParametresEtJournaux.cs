using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyKernel.RPC.Client;

public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IGrpcPersistanceService
{
    /// <summary>
    /// Deletes a broadcast, or a folder when isDossier is set; isSupprimerDonnees asks the service
    /// to also remove nomDossierDonnees, and numeroHeritageFichier is forwarded unchanged to select
    /// the inheritance level.
    /// </summary>
    public RetourAvecErreur SupprimerDiffusion(string identifiant, string nomDiffusion, string nomDossier, bool isDossier, string nomDossierDonnees, bool isSupprimerDonnees, Jeton jetonModificateur, int numeroHeritageFichier)
    {
        // Création de la requête
        var request = new SupprimerDiffusionRequest
        {
            Identifiant = identifiant,
            NomDiffusion = nomDiffusion,
            NomDossier = nomDossier,
            IsDossier = isDossier,
            NomDossierDonnees = nomDossierDonnees,
            IsSupprimerDonnees = isSupprimerDonnees,
            Jeton = jetonModificateur.ToProto(),
            NumeroHeritageFichier = numeroHeritageFichier
        };

        // Appel du service
        var response = persistanceClient.SupprimerDiffusion(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur SupprimerTableCorrespondance(string tableNom, Jeton jetonModificateur)
    {
        // Création de la requête
        var request = new SupprimerTableCorrespondanceRequest
        {
            TableNom = tableNom,
            Jeton = jetonModificateur.ToProto()
        };

        // Appel du service
        var response = persistanceClient.SupprimerTableCorrespondance(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// typeStockageFichier is converted into the TypeStockageMySystem field, so the proto name
    /// differs from the parameter name; the group is sent whole and the jeton identifies the
    /// modifier.
    /// </summary>
    public RetourAvecErreur AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageFichier, Jeton jetonModificateur)
    {
        // Création de la requête
        var request = new AjouterTableCorrespondanceRequest
        {
            TableNom = tableNom,
            Groupe = groupe.ToProto(),
            TypeStockageMySystem = typeStockageFichier.ToProto(),
            Jeton = jetonModificateur.ToProto()
        };

        // Appel du service
        var response = persistanceClient.AjouterTableCorrespondance(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur SupprimerFichierSource(string nomFichier)
    {
        // Création de la requête
        var request = new SupprimerFichierSourceRequest
        {
            NomFichier = nomFichier
        };

        // Appel du service
        var response = persistanceClient.SupprimerFichierSource(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Loads take an Empty request; the result and any error both come from response.ToRetour.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> ChargerServeursFTP()
    {
        // Création de la requête
        var request = new Empty { };

        // Appel du service
        var response = persistanceClient.ChargerServeursFTP(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerServeursFTP(GroupePersistantBinaire groupe)
    {
        // Création de la requête
        var request = new EnregistrerServeursFTPRequest
        {
            Groupe = groupe.ToProto()
        };

        // Appel du service
        var response = persistanceClient.EnregistrerServeursFTP(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Default error email settings are kept per product, so loading and saving must pass the same
    /// EnumProduit.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> ChargerEmailErreurParDefaut(EnumProduit produit)
    {
        // Création de la requête
        var request = new ChargerEmailErreurParDefautRequest
        {
            EnumProduit = produit.ToProto()
        };

        // Appel du service
        var response = persistanceClient.ChargerEmailErreurParDefaut(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe, EnumProduit produit)
    {
        // Création de la requête
        var request = new EnregistrerEmailErreurParDefautRequest
        {
            Groupe = groupe.ToProto(),
            EnumProduit = produit.ToProto()
        };

        // Appel du service
        var response = persistanceClient.EnregistrerEmailErreurParDefaut(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerIdentifiantConnexion()
    {
        // Création de la requête
        var request = new Empty { };

        // Appel du service
        var response = persistanceClient.ChargerIdentifiantConnexion(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerIdentifiantConnexion(GroupePersistantBinaire groupe)
    {
        // Création de la requête
        var request = new EnregistrerIdentifiantConnexionRequest
        {
            Groupe = groupe.ToProto()
        };

        // Appel du service
        var response = persistanceClient.EnregistrerIdentifiantConnexion(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerProprietesOneDrives()
    {
        // Création de la requête
        var request = new Empty { };

        // Appel du service
        var response = persistanceClient.ChargerProprietesOneDrives(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe)
    {
        // Création de la requête
        var request = new EnregistrerProprietesOneDrivesRequest
        {
            Groupe = groupe.ToProto()
        };

        // Appel du service
        var response = persistanceClient.EnregistrerProprietesOneDrives(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerTokensOAuth()
    {
        // Création de la requête
        var request = new Empty { };

        // Appel du service
        var response = persistanceClient.ChargerTokensOAuth(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerTokensOAuth(GroupePersistantBinaire groupe)
    {
        // Création de la requête
        var request = new EnregistrerTokensOAuthRequest
        {
            Groupe = groupe.ToProto()
        };

        // Appel du service
        var response = persistanceClient.EnregistrerTokensOAuth(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Returns the stored path as a plain string rather than a persistent group, unlike the other
    /// settings loaders.
    /// </summary>
    public RetourAvecErreur<String> ChargerProprietesCenter()
    {
        // Création de la requête
        var request = new Empty { };

        // Appel du service
        var response = persistanceClient.ChargerProprietesCenter(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EnregistrerProprietesCenter(string cheminCenter)
    {
        // Création de la requête
        var request = new EnregistrerProprietesCenterRequest
        {
            CheminCenter = cheminCenter
        };

        // Appel du service
        var response = persistanceClient.EnregistrerProprietesCenter(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// niveauHeritage is forwarded so the rename applies at the given inheritance level; the
    /// connection and folder renames take no such level.
    /// </summary>
    public RetourAvecErreur RenommerModele(string pathDossier, string ancienNom, string nouveauNom, int niveauHeritage)
    {
        // Création de la requête
        var request = new RenommerModeleRequest
        {
            PathDossier = pathDossier,
            AncienNom = ancienNom,
            NouveauNom = nouveauNom,
            NiveauHeritage = niveauHeritage
        };

        // Appel du service
        var response = persistanceClient.RenommerModele(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur RenommerConnexion(string pathDossier, string ancienNom, string nouveauNom)
    {
        // Création de la requête
        var request = new RenommerConnexionRequest
        {
            PathDossier = pathDossier,
            AncienNom = ancienNom,
            NouveauNom = nouveauNom
        };

        // Appel du service
        var response = persistanceClient.RenommerConnexion(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur RenommerDossier(string pathDossier, string ancienNom, string nouveauNom)
    {
        // Création de la requête
        var request = new RenommerDossierRequest
        {
            PathDossier = pathDossier,
            AncienNom = ancienNom,
            NouveauNom = nouveauNom
        };

        // Appel du service
        var response = persistanceClient.RenommerDossier(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Unlike the other renames, this one carries a jeton, so the service can check it against the
    /// lookup table lock.
    /// </summary>
    public RetourAvecErreur RenommerTableCorrespondance(string ancienNom, string nouveauNom, Jeton jeton)
    {
        // Création de la requête
        var request = new RenommerTableCorrespondanceRequest
        {
            AncienNom = ancienNom,
            NouveauNom = nouveauNom,
            Jeton = jeton.ToProto()
        };

        // Appel du service
        var response = persistanceClient.RenommerTableCorrespondance(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// The request is the converted jeton itself, not a wrapper message, so the service only learns
    /// who asks for the unlock; a jeton that does not match the current holder is reported back
    /// through the returned error, not thrown here.
    /// </summary>
    public RetourAvecErreur DeverrouillerTablesCorrespondances(Jeton jeton)
    {
        // Création de la requête
        var request = jeton.ToProto();

        // Appel du service
        var response = persistanceClient.DeverrouillerTablesCorrespondances(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Takes the lock on all lookup tables at once for the holder described by the jeton; pair each
    /// successful call with DeverrouillerTablesCorrespondances using the same jeton, or the tables
    /// stay locked for other callers.
    /// </summary>
    public RetourAvecErreur VerrouillerTablesCorrespondances(Jeton jeton)
    {
        // Création de la requête
        var request = jeton.ToProto();

        // Appel du service
        var response = persistanceClient.VerrouillerTablesCorrespondances(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// The boolean is always read from response.Retour, but the lock holder goes through ?. so a
    /// response without a jeton yields a null Jeton in the tuple instead of throwing; callers must
    /// handle Item2 being null.
    /// </summary>
    public RetourAvecErreur<Tuple<bool, Jeton>> IsTablesCorrespondancesVerrouilled()
    {
        // Création de la requête
        var request = new Empty();

        // Appel du service
        var response = persistanceClient.IsTablesCorrespondancesVerrouilled(request);

        // Retour du résultat
        return new RetourAvecErreur<Tuple<bool, Jeton>>(
            new Tuple<bool, Jeton>(response.Retour.Bool, response.Retour.Jeton?.ToJeton()),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Releases the ETL management lock; the request is the jeton message directly, so the identity
    /// passed must be the one used when VerrouillerGestionETL was called.
    /// </summary>
    public RetourAvecErreur DeverrouillerGestionETL(Jeton jeton)
    {
        // Création de la requête
        var request = jeton.ToProto();

        // Appel du service
        var response = persistanceClient.DeverrouillerGestionETL(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Takes the ETL management lock for the given jeton; pair each success with
    /// DeverrouillerGestionETL using the same jeton, and check IsGestionETLVerrouilled to see who
    /// holds it.
    /// </summary>
    public RetourAvecErreur VerrouillerGestionETL(Jeton jeton)
    {
        // Création de la requête
        var request = jeton.ToProto();

        // Appel du service
        var response = persistanceClient.VerrouillerGestionETL(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Same shape as the lookup-table lock query: Item1 comes from response.Retour.Bool, and Item2
    /// is null when the service sends no jeton, so callers reading the holder must check for null
    /// first.
    /// </summary>
    public RetourAvecErreur<Tuple<bool, Jeton>> IsGestionETLVerrouilled()
    {
        // Création de la requête
        var request = new Empty();

        // Appel du service
        var response = persistanceClient.IsGestionETLVerrouilled(request);

        // Retour du résultat
        return new RetourAvecErreur<Tuple<bool, Jeton>>(
            new Tuple<bool, Jeton>(response.Retour.Bool, response.Retour.Jeton?.ToJeton()),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// isAvecBOM is forwarded so the service decides whether the written CSV starts with a byte
    /// order mark; all log writers and ViderJournal take this flag, and mixing values for one file
    /// can leave it with inconsistent encoding markers.
    /// </summary>
    public RetourAvecErreur EcrireLogExpeditionCSV(LogExpeditionCSV log, bool isAvecBOM)
    {
        // Création de la requête
        var request = new EcrireLogExpeditionCSVRequest
        {
            Log = log.ToProto(),
            IsAvecBOM = isAvecBOM
        };

        // Appel du service
        var response = persistanceClient.EcrireLogExpeditionCSV(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// pathSpecial is forwarded to the service alongside the error log, letting the caller
    /// influence where the error CSV is written.
    /// </summary>
    public RetourAvecErreur EcrireLogExpeditionErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial)
    {
        // Création de la requête
        var request = new EcrireLogExpeditionErrorCSVRequest
        {
            Log = log.ToProto(),
            IsAvecBOM = isAvecBOM,
            PathSpecial = pathSpecial
        };

        // Appel du service
        var response = persistanceClient.EcrireLogExpeditionErrorCSV(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur EcrireLogETLCSV(LogETLCSV log, bool isAvecBOM)
    {
        // Création de la requête
        var request = new EcrireLogETLCSVRequest
        {
            Log = log.ToProto(),
            IsAvecBOM = isAvecBOM
        };

        // Appel du service
        var response = persistanceClient.EcrireLogETLCSV(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Same request shape as EcrireLogExpeditionErrorCSV, but sent to the ETL error log endpoint.
    /// </summary>
    public RetourAvecErreur EcrireLogETLErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial)
    {
        // Création de la requête
        var request = new EcrireLogETLErrorCSVRequest
        {
            Log = log.ToProto(),
            IsAvecBOM = isAvecBOM,
            PathSpecial = pathSpecial
        };

        // Appel du service
        var response = persistanceClient.EcrireLogETLErrorCSV(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Empties the journal selected by typeLog, and by isErreur for the error variant; isAvecBOM is
    /// sent so the emptied file keeps the same byte order mark choice as the writers.
    /// </summary>
    public RetourAvecErreur ViderJournal(EnumTypeLog typeLog, bool isErreur, bool isAvecBOM)
    {
        // Création de la requête
        var request = new ViderJournalRequest
        {
            TypeLog = typeLog.ToProto(),
            IsErreur = isErreur,
            IsAvecBOM = isAvecBOM
        };

        // Appel du service
        var response = persistanceClient.ViderJournal(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Asynchronous twin of GetHistoriqueLancementsFromLog; both build the same request, so a new
    /// field added to one must be added to the other or the two paths will return different
    /// histories.
    /// </summary>
    public async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string idFilter)
    {
        // Création de la requête
        var request = new GetHistoriqueLancementsFromLogRequest
        {
            TypeLog = typeLog.ToProto(),
            IdFilter = idFilter ?? string.Empty
        };

        // Appel du service
        var response = await persistanceClient.GetHistoriqueLancementsFromLogAsync(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogHistoriqueLancement>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Asynchronous twin of GethistoriqueLancementProgrammationFromLog; keep both requests
    /// identical, since only the call style differs.
    /// </summary>
    public async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string idFilter)
    {
        // Création de la requête
        var request = new GethistoriqueLancementProgrammationFromLogRequest
        {
            IdFilter = idFilter
        };

        // Appel du service
        var response = await persistanceClient.GethistoriqueLancementProgrammationFromLogAsync(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogHistoriqueLancement>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Each proto entry is converted one by one into a new List; an empty repeated field gives an
    /// empty list, never null, so callers can iterate without a null check.
    /// </summary>
    public RetourAvecErreur<List<LogHistoriqueLancement>> GetHistoriqueLancementsFromLog(EnumTypeLog typeLog, string idFilter)
    {
        // Création de la requête
        var request = new GetHistoriqueLancementsFromLogRequest
        {
            TypeLog = typeLog.ToProto(),
            IdFilter = idFilter ?? string.Empty
        };

        // Appel du service
        var response = persistanceClient.GetHistoriqueLancementsFromLog(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogHistoriqueLancement>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Scheduled-run history takes no log type, unlike GetHistoriqueLancementsFromLog; only
    /// idFilter narrows the result.
    /// </summary>
    public RetourAvecErreur<List<LogHistoriqueLancement>> GethistoriqueLancementProgrammationFromLog(string idFilter)
    {
        // Création de la requête
        var request = new GethistoriqueLancementProgrammationFromLogRequest
        {
            IdFilter = idFilter
        };

        // Appel du service
        var response = persistanceClient.GethistoriqueLancementProgrammationFromLog(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogHistoriqueLancement>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// The date is passed as a string and forwarded unchanged, so its format must match what the
    /// service writes into the log; isProgrammation picks the scheduled-run log over the ordinary
    /// one.
    /// </summary>
    public RetourAvecErreur<List<LogDetail>> GetDetailsFromLog(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation)
    {
        // Création de la requête
        var request = new GetDetailsFromLogRequest
        {
            TypeLog = typeLog.ToProto(),
            Date = date,
            IdFilter = idFilter,
            IsProgrammation = isProgrammation
        };

        // Appel du service
        var response = persistanceClient.GetDetailsFromLog(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogDetail>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Asynchronous twin of GetDetailsFromLog with the same four fields; keep the two requests in
    /// step.
    /// </summary>
    public async Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation)
    {
        // Création de la requête
        var request = new GetDetailsFromLogRequest
        {
            TypeLog = typeLog.ToProto(),
            Date = date,
            IdFilter = idFilter,
            IsProgrammation = isProgrammation
        };

        // Appel du service
        var response = await persistanceClient.GetDetailsFromLogAsync(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogDetail>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Returns the error details of one object for the run starting at startDateTime; the string is
    /// forwarded as is, so it must be formatted as the service expects.
    /// </summary>
    public RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string startDateTime, string idFilter, string nomObjet)
    {
        // Création de la requête
        var request = new GetDetailErreursOfObjetFromLogRequest
        {
            IdFilter = idFilter,
            NomObjet = nomObjet,
            StartDateTime = startDateTime,
            TypeLog = typeLog.ToProto()
        };

        // Appel du service
        var response = persistanceClient.GetDetailErreursOfObjetFromLog(request);

        // Retour du résultat
        return new RetourAvecErreur<List<LogDetailErreur>>(
            response.Retour.Select(l => l.ToLog()).ToList(),
            response.Erreur.ToRetour());
    }

    /// <summary>
    /// Unlike the other file operations this one returns a string from the service, the value
    /// produced by the move, so callers should read Retour rather than ignore it.
    /// </summary>
    public RetourAvecErreur<string> DeplacerFichierSource(string nomFichier, string cheminFichierSource, string cheminDestinationMigration)
    {
        // Création de la requête
        var request = new DeplacerFichierSourceRequest
        {
            NomFichier = nomFichier,
            CheminFichierSource = cheminFichierSource,
            CheminDestinationMigration = cheminDestinationMigration
        };

        // Appel du service
        var response = persistanceClient.DeplacerFichierSource(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// Renames the source configuration folder from the old model identifier to the new one; the
    /// proto fields are named OldIdModel and NewIdModel.
    /// </summary>
    public RetourAvecErreur RenomerDossierConfigurationSourceModel(string oldIdModele, string newIdModele)
    {
        // Création de la requête
        var request = new RenomerDossierConfigurationSourceModeleRequest
        {
            OldIdModel = oldIdModele,
            NewIdModel = newIdModele
        };

        // Appel du service
        var response = persistanceClient.RenomerDossierConfigurationSourceModel(request);

        // Retour du résultat
        return response.ToRetour();
    }

    public RetourAvecErreur ExporterFichierSource(string fichierSource, string cheminRel)
    {
        // Création de la requête
        var request = new ExporterFichierSourceRequest
        {
            FichierSource = fichierSource,
            CheminRel = cheminRel
        };

        // Appel du service
        var response = persistanceClient.ExporterFichierSource(request);

        // Retour du résultat
        return response.ToRetour();
    }

    /// <summary>
    /// cheminRel is forwarded together with the data folder and file name; the service resolves the
    /// final location.
    /// </summary>
    public RetourAvecErreur ImporterFichierSource(string cheminDossierDonnee, string cheminRel, string nomFichier)
    {
        // Création de la requête
        var request = new ImporterFichierSourceRequest
        {
            CheminDossierDonnee = cheminDossierDonnee,
            CheminRel = cheminRel,
            NomFichier = nomFichier
        };

        // Appel du service
        var response = persistanceClient.ImporterFichierSource(request);

        // Retour du résultat
        return response.ToRetour();
    }
}
