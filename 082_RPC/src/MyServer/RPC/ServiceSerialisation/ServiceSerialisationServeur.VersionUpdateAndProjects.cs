/*
 * Server-side gRPC handlers that each check the caller's session, forward the request to the
 * session's serialisation object and turn the result into a proto reply. Every handler calls
 * GetSessionSerialisation first. When no session object comes back, it returns that error,
 * re-typed to the method's reply. The session object is written through out into a class member,
 * not a local. Exceptions are logged and returned as an error reply instead of reaching the gRPC
 * layer. SetIdCompteAProjet is the only handler that chains several steps: it attaches the
 * account, migrates the project, looks up the account and refreshes the project cache.
 */
using Empty = TelbeZa.RPC.Empty;
using System.Threading.Tasks;
using Grpc.Core;
using TelbeZa.RPC;
using static TelbeZa.RPC.SerialisationService;

using GalroVik.RPC.Server.Helper;

using MyAdministrator.BI.Classe;
using MyKernel.BI.BI.Classe;

using MyAdministrator.RPC.Client.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;

using MyKernel.Server.Migration;

using MyException.FW.Classe;

using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;

using MyIdentity.BI.DTO;

namespace MyServer.RPC.ServiceSerialisation;

public sealed partial class ServiceSerialisationServeur : SerialisationServiceBase
{
    #region TestSerialisation

    public override async Task<RetourStringProto> HelloWorld(HelloWorldRequest request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple>
                retourVerif = GetSessionSerialisation(context);

            // A failed session check is copied into a RetourAvecErreur<string> so the error
            // travels back in the reply type this RPC declares.
            if (!retourVerif.TryGetRetour(out serialisationSimple))
                return new RetourAvecErreur<string>(retourVerif).ToProto();

            var returnValue = serialisationSimple.HelloWorld(request.Nom, request.Prenom);

            return returnValue.ToProto();
        }
        catch (Exception e)
        {
            // Logging comes before conversion, so the journal keeps the full exception while the
            // client only receives the error reply.
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return new RetourAvecErreur<string>(e, true).ToProto();
        }
    }
    #endregion

    #region Identity

    public override async Task<RetourAvecErreurProto> Fermer(Empty request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple>
                retourVerif = GetSessionSerialisation(context);

            if (!retourVerif.TryGetRetour(out serialisationSimple))
                return retourVerif.ToProto();

            // The licence session, keyed by this call's session key, is closed before the
            // serialisation object, so it is already released if serialisationSimple.Fermer
            // throws.
            SessionLicenceState.FermerSession(MyGrpcHelper.GetCleSession(context));

            // If the session check succeeded but yielded a null object, nothing more is closed and
            // a success reply is returned.
            if (serialisationSimple != null)
                return serialisationSimple.Fermer().ToProto();

            return RetourAvecErreur.OperationReussie.ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return new RetourAvecErreur(e, true).ToProto();
        }
    }

    #endregion

    #region Administrator

    public override async Task<RetourSortieUpdateLicensesVersionProto> MettreAJourVersion(Empty request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple>
                retourCnx = GetSessionSerialisation(context);

            if (!retourCnx.TryGetRetour(out serialisationSimple))
                return new RetourAvecErreur<SortieUpdateLicensesVersion>(retourCnx).ToProto();    

            return (await serialisationSimple.MettreAJourVersionAsync()).ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return (new RetourAvecErreur<SortieUpdateLicensesVersion>(e, true)).ToProto();
        }
    }

    public override async Task<RetourListeLicenceProErreurDTOProto> GetLicencesByIds(GetLicencesByIdsRequest request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple>
                retourCnx = GetSessionSerialisation(context);

            if (!retourCnx.TryGetRetour(out serialisationSimple))
                return new RetourAvecErreur<List<LicenceProErreurDTO>>(retourCnx).ToProto();

            // The lookup itself runs synchronously; Task.FromResult only wraps its result so it
            // can be awaited.
            RetourAvecErreur<List<LicenceProErreurDTO>> retour = await Task.FromResult( serialisationSimple.GetLicencesByIds(request.Ids.ToList()));
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return (new RetourAvecErreur<List<LicenceProErreurDTO>>(ex, true)).ToProto();
        }
    }

    #endregion


    #region utiliseur
    public override async Task<RetourAvecErreurProto> ModifierProjet(ProjectDTOProto request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple>
                retourVerif = GetSessionSerialisation(context);

            if (!retourVerif.TryGetRetour(out serialisationSimple))
                return retourVerif.ToProto();

            // The proto project is converted to its DTO form before the serialisation object sees
            // it.
            RetourAvecErreur returnValue = serialisationSimple.ModifierProjet(request.ToDto());

            return returnValue.ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return new RetourAvecErreur(e, true).ToProto();
        }
    }
    #endregion
    
    public override async Task<RetourAvecErreurProto> BloquerDebloquerUtilisateur(BloquerUtilisateurRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple> retourVerif = GetSessionSerialisation(context);

            if (!retourVerif.TryGetRetour(out serialisationSimple))
                return retourVerif.ToProto();

            // request.Valeur is passed through unchanged, so this one RPC both blocks and unblocks
            // the user identified by request.UserId.Id.
            RetourAvecErreur bloquerDebloquerUtilisateur =  serialisationSimple.BloquerUtilisateur(request.UserId.Id, request.Valeur);

            return bloquerDebloquerUtilisateur.ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return new RetourAvecErreur(e, true).ToProto();
        }
    }
    
    public override async Task<RetourListIntProto> SupprimerUtilisateursInactifs(IdCompteProto request,
        ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple> retourCnx = GetSessionSerialisation(context);

            if (!retourCnx.TryGetRetour(out serialisationSimple))
                return new RetourAvecErreur<List<int>>(retourCnx).ToProto();
      
            // The reply is the list of ints produced by the asynchronous cleanup for
            // request.IdCompte.
            RetourAvecErreur <List<int>> listORganisationsAJour = await serialisationSimple.SupprimerUtilisateursInactifsAsync(request.IdCompte);
            return listORganisationsAJour.ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return (new RetourAvecErreur<List<int>>(e, true)).ToProto();
        }
    }
    
    public override async Task<RetourStringProto> SetIdCompteAProjet(SetIdCompteAProjetRequest request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<ISerialisationSimple> retourCnx = GetSessionSerialisation(context);

            if (!retourCnx.TryGetRetour(out serialisationSimple))
                return new RetourAvecErreur<string>(retourCnx).ToProto();
      
            // Step one links the account to the named project and yields the name used for
            // migration; a failure here stops the chain before anything is migrated.
            RetourAvecErreur<string> r = serialisationSimple.SetIdCompteAProjet(request.IdCompte,request.NomProjet);
            if (r.TryGetRetour(out var nomDevis) == false)
                return r.ToProto();
            // Migration returns both the migrated project and its local configuration; only the
            // configuration is used further down.
            RetourAvecErreur<(ProjetAdministrator Projet, ConfigurationMySystemLocal Config)> 
                projetMigre= MigrationUtilisateurProjet.ProcessusMigration(nomDevis, request.IdCompte);
            
            if (projetMigre.TryGetRetour(out var tuMigree) == false)
                return projetMigre.ToRetour<string>().ToProto();
            
            // Account info is needed to build the cache source, so a failed lookup ends the call
            // after the migration has already run.
            RetourAvecErreur<InfoCompte> infoCompte = SessionLicenceState.InfoCompte(request.IdCompte);
            if (infoCompte.TryGetRetour(out var compte)==false)
                return new RetourAvecErreur<string>(infoCompte).ToProto();
            
            // The source is tagged as a Kernel product and built from the migrated configuration,
            // the requested project name and the account info.
            SourceProjetServeur source = new SourceProjetServeur(EnumProduit.Kernel,tuMigree.Config,request.NomProjet, compte);
            ProjectServerCache.ChargerModifierProjetAssocier(tuMigree.Config, source);
                        
            // The reply is the migration result recast to a string result, not the name obtained
            // in step one.
            return projetMigre.ToRetour<string>().ToProto();
        }
        catch (Exception e)
        {
            GalroVik.FW.Helper.Journal.EcrireException(e);
            return new RetourAvecErreur<string>(e, true).ToProto();
        }

    }
}
