/*
 * Exposes a per-session SQL query object over gRPC, so a client can run a query, walk its rows and
 * read table metadata. A client calls InitialiserSession first, which creates a RequeteurSQL and
 * stores it under the session key taken from the call context. Every other call except GetVersion
 * finds that object through ObtenirRequeteur and, if none is stored, returns an error result
 * instead of throwing. InitialiserRequeteSQL also marks the object as active and FermerConnexion
 * clears that mark, while FermerSession drops the session entry. Exceptions are logged, and where
 * the reply type allows, they are returned to the client as an error result.
 */
using Grpc.Core;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Filtre;
using MyKernel.BI.Service.Requeteur.MaquetteTri;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using TelbeZa.RPC;
using MyTranslation.FW;
using StringValue = Google.Protobuf.WellKnownTypes.StringValue;

namespace MyServer.RPC.Requeteurs;

/// <summary>
/// Each handler does its work synchronously and wraps the result in Task.FromResult, so the async
/// signatures add no real concurrency except where TesterConnexion awaits.
/// </summary>
public sealed class ServiceRequeteurSQLServeur : RequeteurSqlService.RequeteurSqlServiceBase
{
   public ServiceRequeteurSQLServeur()
   {
   }

   /// <summary>
   /// Turns a missing session into a failed RetourAvecErreur rather than an exception, so each
   /// caller can copy the error into its own typed reply.
   /// </summary>
   static RetourAvecErreur<RequeteurSQL> ObtenirRequeteur(ServerCallContext cx)
   {
      GalroVik.FW.Classe.CleSession? cle = cx.GetCleSession();

      RequeteurSQL? retour = ControleurRequeteurSQL.GetSessionService(cle);

      // A null lookup means InitialiserSession was never called for this session key, or
      // FermerSession has already removed it.
      if (retour is null)
         return new(Traduction.rs_ErreurSessionServeur, $"{nameof(InitialiserSession)}({cle}) est null, il faut commencer par initialisé la session !");

      return new(retour);
   }

   /// <summary>
   /// Builds a fresh RequeteurSQL on each call and registers it under the caller's session key; no
   /// query or connection is opened yet.
   /// </summary>
   public override async Task<RetourAvecErreurProto> InitialiserSession(Empty request, ServerCallContext context)
   {
      try
      {
         RequeteurSQL requeteurSQL = new();

         ControleurRequeteurSQL.RegisterSessionService(context.GetCleSession(), requeteurSQL);

         return await Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur(ex).ToProto());
      }
   }

   /// <summary>
   /// Runs the client's SQL on the session's object, after marking that object active in
   /// ControleurRequeteurSQL.
   /// </summary>
   public override async Task<RetourAvecErreurProto> InitialiserRequeteSQL(InitialiserRequeteSQLRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(erreur.ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         // Registration comes before the query runs, so the object stays registered as active even
         // when InitialiserRequete fails; in this class only a successful FermerConnexion removes
         // it.
         ControleurRequeteurSQL.RegisterActiveRequeteur(requeteurSQL);

         // Proto fields are converted to domain types first, and the repeated ChampsNull field is
         // copied into a List; the query's own success or error becomes the reply.
         return await Task.FromResult(requeteurSQL.InitialiserRequete(
                                     request.ReqSQL,
                                     request.GpBaseDeDonnee.ToGroupePersistantBinaire(),
                                     request.ParametresConnexion.ToObjet(),
                                     request.ChampsNull.ToList(),
                                     request.IsArreterSiErreur)
                                  .ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur(ex).ToProto());
      }
   }

   /// <summary>
   /// Removes the session entry but neither closes the connection nor clears the active
   /// registration, so FermerConnexion should be called first. The client always gets Empty, even
   /// when an error is only logged.
   /// </summary>
   public override async Task<Empty> FermerSession(Empty request, ServerCallContext context)
   {
      try
      {
         ControleurRequeteurSQL.UnregisterSessionService(context.GetCleSession());

         return await Task.FromResult(new Empty());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new Empty());
      }
   }

   /// <summary>
   /// Needs no session and has no try block; it returns the product's full version string.
   /// </summary>
   public override async Task<StringValue> GetVersion(Empty request, ServerCallContext context)
   {
      return await Task.FromResult(new StringValue
                                   {
                                      Value = MyIdentity.BI.MyEditeur.Editeur.VersionComplete
                                   });
   }

   /// <summary>
   /// Advances the result cursor. A session error is rewrapped as RetourAvecErreur&lt;bool&gt; so
   /// the client gets a bool reply carrying the error.
   /// </summary>
   public override async Task<RetourBoolProto> MoveNext(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<bool>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.MoveNext().ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<bool>(ex).ToProto());
      }
   }

   /// <summary>
   /// Asks the session's object to reset its result cursor; the outcome is sent back as a plain
   /// error result.
   /// </summary>
   public override async Task<RetourAvecErreurProto> Reset(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(erreur.ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.Reset().ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur(ex).ToProto());
      }
   }

   /// <summary>
   /// Returns the row at the cursor position. On failure it builds RetourCurrentProto by hand and
   /// fills only its Erreur field, because no typed wrapper is used for this reply.
   /// </summary>
   public override async Task<RetourCurrentProto> Current(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return new RetourCurrentProto() { Erreur = erreur.ToProto() };

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.Current().ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return new RetourCurrentProto() { Erreur = new RetourAvecErreur(ex).ToProto() };
      }
   }

   /// <summary>
   /// Forwards the count that RequeteurSQL computes; a lookup failure or exception comes back as
   /// RetourAvecErreur&lt;int&gt; carrying the error.
   /// </summary>
   public override async Task<RetourIntProto> CountValeur(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<int>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         RetourAvecErreur<int> retour = requeteurSQL.CountValeur();

         return await Task.FromResult(retour.ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<int>(ex).ToProto());
      }
   }

   /// <summary>
   /// Returns the column names of the current result as a string list, wrapped like the other typed
   /// replies.
   /// </summary>
   public override async Task<RetourListStringProto> Colonnes(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<List<string>>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.Colonnes().ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<List<string>>(ex).ToProto());
      }
   }

   /// <summary>
   /// Lists tables for the given database group and connection. The two flags select ordinary
   /// tables and system tables independently.
   /// </summary>
   public override async Task<RetourListMetaTableProto> GetMetaTables(GetMetaTablesRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<List<MetaTable>>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.GetMetaTables(request.GpBaseDeDonnee.ToGroupePersistantBinaire(), request.ParametresConnexion.ToObjet(), request.WithTablesClassique, request.WithTablesSystem).ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<List<MetaTable>>(ex).ToProto());
      }
   }

   /// <summary>
   /// NomTableOuRequete can name a table or a query; the two flags decide whether index and
   /// description details are loaded for each field.
   /// </summary>
   public override async Task<RetourListMetaChampProto> GetMetaChamps(GetMetaChampsRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<List<MetaChamp>>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.GetMetaChamps(request.NomTableOuRequete,
                                              request.IsRecupererIndex,
                                              request.IsRecupererDescription,
                                              request.GpBaseDeDonnee.ToGroupePersistantBinaire(),
                                              request.ParametresConnexion.ToObjet()).ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<List<MetaChamp>>(ex).ToProto());
      }
   }

   /// <summary>
   /// Collects descriptions for the named tables into a dictionary keyed by a pair of strings; the
   /// repeated proto field is copied into a List first.
   /// </summary>
   public override async Task<RetourGetDescriptionsProto> GetDescriptions(GetDescriptionsRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new RetourAvecErreur<Dictionary<Tuple<string, string>, string>>(erreur).ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         return await Task.FromResult(requeteurSQL.GetDescriptions(
                                     request.NomTables.ToList(),
                                     request.GpBaseDeDonnee.ToGroupePersistantBinaire(),
                                     request.ParametresConnexion.ToObjet())
                                  .ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur<Dictionary<Tuple<string, string>, string>>(ex).ToProto());
      }
   }

   /// <summary>
   /// Always replies Empty, so a missing session, a skipped deletion and an exception all look the
   /// same as success to the client.
   /// </summary>
   public override async Task<Empty> SupprimerTableDW(SupprimerTableDWRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         // With no session the call returns quietly, without the error reply that the other
         // methods send.
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(new Empty());

         RequeteurSQL requeteurSQL = erreur.Retour;

         ParametresConnexion parametresConnexion = request.ParametresConnexion.ToObjet();

         // Deletion is skipped for Hdv connections, and any result from SupprimerTableDW is
         // discarded.
         if (parametresConnexion.ConnexionType != EnumConnexion.Hdv)
            requeteurSQL.SupprimerTableDW(request.NomTable,
                                          request.GpBaseDeDonnee.ToGroupePersistantBinaire(),
                                          parametresConnexion);

         return await Task.FromResult(new Empty());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new Empty());
      }
   }

   /// <summary>
   /// Only this handler awaits real asynchronous work, the connection test itself; its result is
   /// wrapped again in Task.FromResult.
   /// </summary>
   public override async Task<RetourAvecErreurProto> TesterConnexion(TesterConnexionRequest request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(erreur.ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         // Proto connection parameters and the database group are converted before the test runs,
         // in the order TesterConnexion expects.
         return await Task.FromResult((await requeteurSQL.TesterConnexion(request.ParametresConnexion.ToObjet(), request.GpBaseDeDonnee.ToGroupePersistantBinaire())).ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur(ex).ToProto());
      }
   }

   /// <summary>
   /// Closes the session's connection and then removes the object from the active registrations, in
   /// that order.
   /// </summary>
   public override async Task<RetourAvecErreurProto> FermerConnexion(Empty request, ServerCallContext context)
   {
      try
      {
         RetourAvecErreur<RequeteurSQL> erreur = ObtenirRequeteur(context);
         if (!erreur.IsOperationReussie)
            return await Task.FromResult(erreur.ToProto());

         RequeteurSQL requeteurSQL = erreur.Retour;

         // The message is built in a lambda, so the string is only formatted if that diagnostic
         // level is written.
         EnumLogHelper.Ecrire(EnumJournalDiagnostic.Diagnostic, () => $"{nameof(RequeteurSQL.FermerConnexion)}()");

         RetourAvecErreur ra1 = requeteurSQL.FermerConnexion();
         // If closing fails, the method returns early and the object stays registered as active,
         // so a later FermerConnexion can try again.
         if (!ra1.IsOperationReussie)
            return await Task.FromResult(ra1.ToProto());

         EnumLogHelper.Ecrire(EnumJournalDiagnostic.Diagnostic, () => $"{nameof(ControleurRequeteurSQL)}.{nameof(ControleurRequeteurSQL.UnregisterActiveRequeteur)}()");
         ControleurRequeteurSQL.UnregisterActiveRequeteur(requeteurSQL);

         // Returns ra1, which is the successful close result at this point.
         return await Task.FromResult(ra1.ToProto());
      }
      catch (Exception ex)
      {
         Journal.EcrireException(ex);

         return await Task.FromResult(new RetourAvecErreur(ex).ToProto());
      }
   }
}
