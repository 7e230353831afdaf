using Google.Protobuf.Collections;
using Grpc.Core;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.RPC;
using MyIdentity.RPC.Client;
using MyIdentity.Service.Converters;
using MyIdentityProvider.RPC.Client;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Helpers;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance.Liste;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using MyTableur.FW.Classe;
using MyTableur.FW.Tableur.Interface;
using System.Diagnostics.CodeAnalysis;
using MyTranslation.FW;
using static MyKernel.BI.Helpers.ServicePersistanceMySystemHelper;

namespace MyKernel.RPC.Client;

public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IGrpcPersistanceService
{


    async Task<RetourAvecErreur<List<ClasseurDTO>>> IPersistanceMySystemSimple.RetrouverAlertesAsync(string nomDiffusion, List<string> listeFichiersExcel, GroupePersistantBinaire gpIdentifiantConnexion)
    {
        // Each entry of listeFichiersExcel is copied into the repeated request field in order, so
        // duplicates are sent as they stand and an empty list sends no files.
        RetrouverAlertesResponse response = await persistanceClient.RetrouverAlertesAsync(new RetrouverAlertesRequest()
        {
            NomDiffusion = nomDiffusion,
            ListeFichiersExcel = { listeFichiersExcel.Select(x => x) },
            GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
        });
        // The reply carries either workbooks or an error; a reply with neither case set is treated
        // as an internal fault and thrown, not returned.
        switch (response.RetourCase)
        {
            case RetrouverAlertesResponse.RetourOneofCase.Classeurs:
                // The returned list keeps the order of the Liste field in the reply.
                return new(response.Classeurs.Liste.Select(x => x.ToDTO()).ToList(), true);
            case RetrouverAlertesResponse.RetourOneofCase.Erreur:
                return response.Erreur.ToRetour<List<ClasseurDTO>>();
            default:
                throw new InterneException(Resources.GetRandomId());
        }
    }

#if DOUBLON
    /// <summary>
    /// The tuple holds the project palettes and the shared palettes; either may be null when the
    /// server leaves it out.
    /// </summary>
    async Task<RetourAvecErreur<(GroupePersistantBinaire? palettesProjet, GroupePersistantBinaire? palettesPartagees)>> IPersistanceMySystemSimple.ChargerPalettesProjetAsync()
    {
        // No arguments are sent, so which project the palettes belong to is settled on the server
        // side.
        ChargerPalettesProjetResponse response = await persistanceClient.ChargerPalettesProjetAsync(new Empty());
        switch (response.RetourCase)
        {
            case ChargerPalettesProjetResponse.RetourOneofCase.PalettesProjet:
                return response.PalettesProjet.ToRetour();
            case ChargerPalettesProjetResponse.RetourOneofCase.Erreur:
                return response.Erreur.ToRetour<(GroupePersistantBinaire? palettesProjet, GroupePersistantBinaire? palettesPartagees)>();
            default:
                throw new InterneException(Resources.GetRandomId());
        }
    }
#endif

    /// <summary>
    /// Only success or error comes back; the lock itself lives on the server.
    /// </summary>
    async Task<RetourAvecErreur> IPersistanceMySystemSimple.VerrouillerDiffusionAsync(string idDiffusion, Jeton jeton)
    {
        RetourAvecErreurProto response = await persistanceClient.VerrouillerDiffusionAsync(new VerrouillerDiffusionRequest()
        {
            IdDiffusion = idDiffusion,
            Jeton = jeton.ToProto()
        });
        return response.ToRetour();
    }

#if DOUBLON
    async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> IPersistanceMySystemSimple.GetListeHistoriqueLancementFromLogAsync(EnumTypeLog type, string id)
    {
        RetourListeLogHistoriqueLancementProto reponse = await persistanceClient.GetHistoriqueLancementsFromLogAsync(
            new GetHistoriqueLancementsFromLogRequest()
            {
                TypeLog = type.ToProto(),
                IdFilter = id,
            });

        // Both the history entries and the error part of the reply are read without checking which
        // one is set, so an empty list may come back along with an error.
        return new(reponse.Retour.Select(x => x.ToModel()).ToList(), reponse.Erreur.ToRetour());

    }
#endif
}
