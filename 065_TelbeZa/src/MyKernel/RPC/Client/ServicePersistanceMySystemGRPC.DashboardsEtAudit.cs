/*
 * Client-side wrapper around a gRPC persistence service. Each method copies its arguments into a
 * generated request message, or sends `Empty` when there are none. It then calls the shared
 * `persistanceClient`, either blocking or awaited, and turns the proto reply back into a
 * `RetourAvecErreur` form. The calls cover lock and unlock of diffusions, dashboards and the
 * email-on-messenger-error setting, plus dashboard loading, saving, moving, renaming and deletion.
 * They also cover adding programmes to a programmation, cache and user-backup triggers, and audit
 * settings and log writes. Errors the server reports come back inside the returned value, while
 * failures of the call itself are not caught here.
 */
using Grpc.Core;

using MyCore.FW.Classe;

using MyException.FW.Classe;

using MyIdentity.RPC.ClientRPC.Convertisseur;

using MyIdentity.Service.Converters;

using MyIdentityProvider.Abstraction.classe;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Recherche;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RPC.Client.Converters;

using MyPersistance.FW.Persistance.Classe;

using TelbeZa.RPC;

using MyTableur.BI.MyEnum;
using MyTableur.FW.Tableur.Classe;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static TelbeZa.RPC.PersistanceMySystemService;

namespace MyKernel.RPC.Client;

public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IGrpcPersistanceService
{
    // VERROUILLAGE DIFFUSION

    public async Task<RetourAvecErreur> VerrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur)
    {
        // The modifier token is converted to its proto form by `ConverterIdentityHelper`. The
        // server's answer is returned as a `RetourAvecErreur` rather than thrown, so callers must
        // inspect it to know whether the lock was taken.
        VerrouillerDiffusionRequest request = new VerrouillerDiffusionRequest
        {
            IdDiffusion = idDiffusion,
            JetonModificateur = ConverterIdentityHelper.ToProto(jetonModificateur)
        };
        // Awaited gRPC call. Only the conversion of its reply happens after the await.
        var reponse = await persistanceClient.VerrouillerDiffusionAsync(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public async Task<RetourAvecErreur> DeverrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur)
    {
        // Mirrors `VerrouillerDiffusionAsync` with the same two fields, so one diffusion
        // identifier and one token unlock what the matching lock call set.
        DeverrouillerDiffusionRequest request = new DeverrouillerDiffusionRequest
        {
            IdDiffusion = idDiffusion,
            JetonModificateur = ConverterIdentityHelper.ToProto(jetonModificateur)
        };
        var reponse = await persistanceClient.DeverrouillerDiffusionAsync(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    // VERROUILLAGE DASHBOARD

    public async Task<RetourAvecErreur> VerrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur)
    {
        // Same shape as the diffusion lock, keyed by a dashboard identifier instead.
        VerrouillerDashboardRequest request = new VerrouillerDashboardRequest
        {
            IdDashboard = idDashboard,
            JetonModificateur = ConverterIdentityHelper.ToProto(jetonModificateur)
        };
        var reponse = await persistanceClient.VerrouillerDashboardAsync(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public async Task<RetourAvecErreur> DeverrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur)
    {
        // Counterpart of `VerrouillerDashboardAsync`, built from the same identifier and token
        // pair.
        DeverrouillerDashboardRequest request = new DeverrouillerDashboardRequest
        {
            IdDashboard = idDashboard,
            JetonModificateur = ConverterIdentityHelper.ToProto(jetonModificateur)
        };
        var reponse = await persistanceClient.DeverrouillerDashboardAsync(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur<Dictionary<string, Jeton>> GetDiffusionsVerrouilled()
    {
        // Blocking call with an empty message, since the server returns every locked diffusion at
        // once.
        GetDiffusionsVerrouilledResponse reponse = persistanceClient.GetDiffusionsVerrouilled(new Empty());
        // The proto map is rebuilt entry by entry, keeping each key and converting its value to a
        // `Jeton` with `ToJeton`. Proto map keys are unique, so `ToDictionary` meets no
        // duplicates. The value and the converted error are both passed on, so a caller can
        // receive an error alongside a possibly empty map.
        return new RetourAvecErreur<Dictionary<string, Jeton>>(reponse.Retour.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToJeton()), ConverterIdentityHelper.ToRetour(reponse.Erreur));
    }

    public RetourAvecErreur<Dictionary<string, Jeton>> GetDashboardsVerrouilled()
    {
        // Same pattern as `GetDiffusionsVerrouilled`, applied to dashboards.
        GetDashboardsVerrouilledResponse reponse = persistanceClient.GetDashboardsVerrouilled(new Empty());
        return new RetourAvecErreur<Dictionary<string, Jeton>>(reponse.Retour.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToJeton()), ConverterIdentityHelper.ToRetour(reponse.Erreur));
    }

    public async Task<RetourAvecErreur<IReadOnlyList<string>>> GetDashboardsModifiedAsync(IEnumerable<(string Identifiant, IdVersion Version)> dashboards)
    {
        // The input sequence is enumerated once here. An empty sequence sends a request with no
        // dashboards.
        var request = new GetDashboardsModifiedRequest();
        foreach (var dashboard in dashboards)
        {
            // Each tuple becomes one proto entry, and only the inner `Version` number of the
            // `IdVersion` is sent. For example, ("d1", a version holding 7) is sent as Identifiant
            // "d1", Version 7.
            request.Dashboards.Add(new DashboardProtoIdVersion()
            {
                Identifiant = dashboard.Identifiant,
                Version = dashboard.Version.Version
            });
        }

        GetDashboardsModifiedResponse reponse = await persistanceClient.GetDashboardsModifiedAsync(request);
        // The repeated field from the reply is handed over as the `IReadOnlyList` without a copy.
        // It holds the identifiers the server reports as modified.
        return new RetourAvecErreur<IReadOnlyList<string>>(reponse.Retour, ConverterIdentityHelper.ToRetour(reponse.Erreur));
    }

    // SMTP

    public RetourAvecErreur NotifierServeurSMTP(GroupePersistantBinaire groupe)
    {
        // The binary group is converted with `ToProto` and sent as is.
        NotifierServeurSMTPRequest request = new NotifierServeurSMTPRequest
        {
            Groupe = groupe.ToProto()
        };
        var reponse = persistanceClient.NotifierServeurSMTP(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur VerrouillerEmailSiErreurMessenger(Jeton jeton)
    {
        // The token itself is the request message, with no wrapper type, and the same holds for
        // the unlock call below.
        var reponse = persistanceClient.VerrouillerEmailSiErreurMessenger(ConverterIdentityHelper.ToProto(jeton));
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur DeverrouillerEmailSiErreurMessenger(Jeton jeton)
    {
        var reponse = persistanceClient.DeverrouillerEmailSiErreurMessenger(ConverterIdentityHelper.ToProto(jeton));
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur<Tuple<bool, Jeton>> IsEmailSiErreurMessengerVerrouilled()
    {
        // Blocking call whose `Retour` carries both a lock flag and an optional token.
        IsEmailSiErreurMessengerVerrouilledResponse reponse = persistanceClient.IsEmailSiErreurMessengerVerrouilled(new Empty());
        bool isVerrouille = reponse.Retour.Bool;
        // An unset proto message field reads as null, so a missing token maps to a null `Jeton`
        // instead of being converted. The caller gets (flag, token or null).
        Jeton jetonModificateur = reponse.Retour.Jeton is null ? null : ConverterIdentityHelper.ToJeton(reponse.Retour.Jeton);
        return new RetourAvecErreur<Tuple<bool, Jeton>>(new Tuple<bool, Jeton>(isVerrouille, jetonModificateur), ConverterIdentityHelper.ToRetour(reponse.Erreur));
    }

    public async Task<RetourAvecErreur> LogUndoRedo(string libelle, Jeton jeton)
    {
        // The label and the token go together in one request, and the reply is awaited before
        // conversion.
        LogUndoRedoRequest request = new LogUndoRedoRequest
        {
            Libelle = libelle,
            Jeton = jeton.ToProto()
        };
        var reponse = await persistanceClient.LogUndoRedoAsync(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    // PROGRAMMATION

    public RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string nomProgrammation,
        string idProgramme,
        string nomProgramme, EnumTypeProgramme type,
        Jeton jeton)
    {
        // The programme type enum is converted with its own `ToProto` before sending. The reply's
        // `ToRetour` yields a `RetourAvecErreur<bool>`.
        AjouterProgrammeToProgrammationRequest request = new AjouterProgrammeToProgrammationRequest()
        {
            NomProgrammation = nomProgrammation,
            IdProgramme = idProgramme,
            NomProgramme = nomProgramme,
            Type = type.ToProto(),
            Jeton = jeton.ToProto()
        };
        var reponse = persistanceClient.AjouterProgrammeToProgrammation(request);
        return reponse.ToRetour();
    }

    public RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string nomProgrammation,
        string idProgramme,
        string nomProgramme,
        Jeton jeton)
    {
        // Removal uses the programmation name, programme identifier and programme name, but no
        // type, unlike the add call.
        SupprimerProgrammeToProgrammationRequest request = new SupprimerProgrammeToProgrammationRequest()
        {
            NomProgrammation = nomProgrammation,
            IdProgramme = idProgramme,
            NomProgramme = nomProgramme,
            Jeton = jeton.ToProto()
        };
        var reponse = persistanceClient.SupprimerProgrammeToProgrammation(request);
        return reponse.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerDashboardIndex()
    {
        // No argument is needed to load the index, so `Empty` is sent.
        var reponse = persistanceClient.ChargerDashboardIndex(new Empty());
        return reponse.ToRetour();
    }

    public RetourAvecErreur<GroupePersistantBinaire> ChargerDashboard(string nom, string cheminRelatifDossier, int niveauHeritage, string identifiant)
    {
        // `cheminRelatifDossier` travels in the `Dossier` field. The inheritance level and
        // identifier are passed unchanged.
        ChargerDashboardRequest request = new ChargerDashboardRequest
        {
            Nom = nom,
            Dossier = cheminRelatifDossier,
            NiveauHeritage = niveauHeritage,
            Identifiant = identifiant
        };
        var reponse = persistanceClient.ChargerDashboard(request);
        return reponse.ToRetour();
    }

    public RetourAvecErreur EnregistrerDashboardDistant(ItemPersistantBinaire groupe, bool isRegenererCacheProjet, Jeton jetonModificateur, bool isEnregistrerAncetre = false)
    {
        // `isEnregistrerAncetre` defaults to false. When it is omitted, the request carries false
        // for that flag.
        EnregistrerDashboardRequest request = new EnregistrerDashboardRequest
        {
            Groupe = groupe.ToProto(),
            IsRegenererCacheProjet = isRegenererCacheProjet,
            JetonModificateur = jetonModificateur.ToProto(),
            IsEnregistrerAncetre = isEnregistrerAncetre
        };
        var reponse = persistanceClient.EnregistrerDashboardDistant(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur EnregistrerDashboardDossier(ItemPersistantBinaire dossier, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0)
    {
        // With the defaults, a call passing only the folder sends XML storage and inheritance
        // level 0.
        EnregistrerDashboardDossierRequest request = new EnregistrerDashboardDossierRequest
        {
            Dossier = dossier.ToProto(),
            TypeStockageFichier = typeStockageMySystem.ToProto(),
            NiveauHeritage = niveauHeritage
        };
        var reponse = persistanceClient.EnregistrerDashboardDossier(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur SupprimerDashboard(string nom, string parent, string identifiant, Jeton jeton, int niveauHeritage = 0)
    {
        // `niveauHeritage` defaults to 0 here as in `EnregistrerDashboardDossier`.
        SupprimerDashboardRequest request = new SupprimerDashboardRequest()
        {
            Nom = nom,
            Parent = parent,
            Identifiant = identifiant,
            JetonModificateur = jeton.ToProto(),
            NiveauHeritage = niveauHeritage
        };
        var reponse = persistanceClient.SupprimerDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur SupprimerDashboardDossier(string nom, string parent, List<string> listIdentifiants, Jeton jeton, string identifiantDashboardDossier)
    {
        // The whole list of dashboard identifiers goes in one request, together with the
        // identifier of the folder itself.
        SupprimerDashboardDossierRequest request = new SupprimerDashboardDossierRequest()
        {
            Nom = nom,
            Parent = parent,
            Identifiant = { listIdentifiants }, // Ajoute tous les identifiants a la list d'identifiants de la requete
            JetonModificateur = jeton.ToProto(),
            IdentifiantDashboardDossier = identifiantDashboardDossier
        };
        var reponse = persistanceClient.SupprimerDashboardDossier(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur RenommerDashboard(string nomDossier, string ancienNom, string nouveauNom, bool isDossier, string identifiant, Jeton jeton)
    {
        // One request type serves both dashboards and folders, and `isDossier` tells them apart.
        RenommerDashboardRequest request = new RenommerDashboardRequest()
        {
            NomDossier = nomDossier,
            AncienNom = ancienNom,
            NouveauNom = nouveauNom,
            IsDossier = isDossier,
            Identifiant = identifiant,
            JetonModificateur = jeton.ToProto()
        };
        var reponse = persistanceClient.RenommerDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur DeplacerDashboard(string nomFichierADeplacer, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton)
    {
        // `nouveauPath` fills `NouveauPathRelatif`, so the value is sent as given for a relative
        // path. The new parent's identifier travels with it.
        DeplacerDashboardRequest request = new DeplacerDashboardRequest()
        {
            NomFichierADeplacer = nomFichierADeplacer,
            NouveauPathRelatif = nouveauPath,
            Identifiant = identifiant,
            IdentifiantNouveauParent = identifiantNouveauParent,
            JetonModificateur = jeton.ToProto()
        };
        var reponse = persistanceClient.DeplacerDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur DeplacerDossierDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton)
    {
        // Same fields as `DeplacerDashboard`, but the name is placed in `NomDossierADeplacer`.
        DeplacerDossierDashboardRequest request = new DeplacerDossierDashboardRequest()
        {
            NomDossierADeplacer = nomDossier,
            NouveauPathRelatif = nouveauPath,
            Identifiant = identifiant,
            IdentifiantNouveauParent = identifiantNouveauParent,
            JetonModificateur = jeton.ToProto()
        };
        var reponse = persistanceClient.DeplacerDossierDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard, Jeton jeton)
    {
        // Both the old and the new identifier are sent together with the dashboard name.
        MettreAJourIdDashboardRequest request = new MettreAJourIdDashboardRequest()
        {
            AncienIdentifiant = ancienIdentifiant,
            NouvelIdentifiant = nouvelIdentifiant,
            NomDashboard = nomDashboard,
            JetonModificateur = jeton.ToProto()
        };
        var reponse = persistanceClient.MettreAJourIdDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur BackUpGestionUtilisateurs()
    {
        // Blocking trigger with no input. Only the error status comes back.
        var reponse = persistanceClient.BackUpGestionUtilisateurs(new Empty());
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public async Task<RetourAvecErreur> ViderCacheProjetAsync()
    {
        // Awaited trigger with no input, converted the same way.
        var reponse = await persistanceClient.ViderCacheProjetAsync(new Empty());
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    // AUDIT

    public RetourAvecErreur<bool> GetIsAuditActived()
    {
        // The reply converts directly to a `RetourAvecErreur<bool>` with `ToRetour`.
        var reponse = persistanceClient.GetIsAuditActived(new Empty());
        return reponse.ToRetour();
    }

    public RetourAvecErreur SetIsAuditActived(bool isActived)
    {
        // The flag is sent unchanged, with no token attached.
        SetIsAuditActivedRequest request = new SetIsAuditActivedRequest()
        {
            IsActived = isActived
        };
        var reponse = persistanceClient.SetIsAuditActived(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur<int> GetAuditDureeConservationEnJours()
    {
        // Returns the retention period in days as an int.
        var reponse = persistanceClient.GetAuditDureeConservationEnJours(new Empty());
        return reponse.ToRetour();
    }

    public RetourAvecErreur SetAuditDureeConservationEnJours(int auditDureeConservationEnJours)
    {
        // The day count is forwarded without any range check on this side. Zero or negative values
        // are left for the server to handle.
        SetAuditDureeConservationEnJoursRequest request = new SetAuditDureeConservationEnJoursRequest()
        {
            DureeConservation = auditDureeConservationEnJours
        };
        var reponse = persistanceClient.SetAuditDureeConservationEnJours(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailedFieldLogsDtos)
    {
        // Each DTO is converted lazily by `Select` and added to the repeated field during
        // initialisation. An empty list sends an empty request, and the two audit calls below work
        // the same way.
        EnregistrerAuditChampRequest request = new EnregistrerAuditChampRequest()
        {
            ListeDetailedFieldLogsDTOProto = { detailedFieldLogsDtos.Select(dto => dto.ToProto()) }
        };
        var reponse = persistanceClient.EnregistrerAuditChamp(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur EnregistrerAuditDiffusionProgrammation(List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos)
    {
        // Same batching as `EnregistrerAuditChamp`, for distribution log DTOs.
        EnregistrerAuditDiffusionProgrammationRequest request = new EnregistrerAuditDiffusionProgrammationRequest()
        {
            ListeDetailedDistributionLogsDTOProto = { detailedDistributionLogsDtos.Select(dto => dto.ToProto()) }
        };
        var reponse = persistanceClient.EnregistrerAuditDiffusionProgrammation(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur EnregistrerAuditDashboard(List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos)
    {
        // Same batching for dashboard log DTOs.
        EnregistrerAuditDashboardRequest request = new EnregistrerAuditDashboardRequest()
        {
            ListeDetailedDashboardLogsDTOProto = { detailedDashboardLogsDtos.Select(dto => dto.ToProto()) }
        };
        var reponse = persistanceClient.EnregistrerAuditDashboard(request);
        return ConverterIdentityHelper.ToRetour(reponse);
    }

    public RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string, string)> idChamps)
    {
        // Each key pair, (model identifier, field identifier), is converted to a proto field key.
        GetImpactEtDependanceItemsImpactedRequest request = new GetImpactEtDependanceItemsImpactedRequest()
        {
            ClesChamp = { idChamps.Select(cleChampProto => cleChampProto.ToProto()) }
        };

        GetImpactEtDependanceItemsImpactedResponse reponse = persistanceClient.GetImpactEtDependanceItemsImpacted(request);
        // The reply is a oneof that holds either a value or an error. The switch picks the branch
        // that was set.
        switch (reponse.RetourCase)
        {
            case GetImpactEtDependanceItemsImpactedResponse.RetourOneofCase.Valeur:
                ItemsImpactedParChampsProto? itemsImpacted = reponse.Valeur;
                var itemsImpactedParChampsProto = new Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>();
                // One entry is built per field key. If the server repeats a key, the indexer
                // assignment keeps only the last list for it.
                foreach (ItemsImpactedDUnChampProto itemsImpactedUnChamp in itemsImpacted.ItemsImpactedParCleChamp)
                {
                    // The dictionary key is rebuilt from `CleChamp` in the same order as the input
                    // tuples, so a key sent as (m, c) comes back as (m, c).
                    itemsImpactedParChampsProto[(itemsImpactedUnChamp.CleChamp.IdentifiantModele, itemsImpactedUnChamp.CleChamp.IdentifiantChamp)] =
                            itemsImpactedUnChamp.ItemsImpacted.Select(itemImpactedProto=>itemImpactedProto.ToProto()).ToList();
                }
                // Success carries only the dictionary. Keys the server omitted are simply absent.
                return new RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>(itemsImpactedParChampsProto);
            case GetImpactEtDependanceItemsImpactedResponse.RetourOneofCase.Erreur:
                // The error branch returns the converted error with no dictionary.
                return reponse.Erreur.ToRetour<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>();
            default:
                // Reached when neither oneof branch is set. It throws an `InterneException`
                // instead of returning an empty result.
                throw new InterneException("Critique code");
        }
    }
}
