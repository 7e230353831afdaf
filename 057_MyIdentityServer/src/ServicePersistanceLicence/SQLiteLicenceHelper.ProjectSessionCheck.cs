/*
 * Decides what session state a user gets when a licence is validated, reading that user's sessions
 * from the current context. Active sessions are kept both as a set and grouped by project name.
 * When correct is true, only the sessions of the named project are checked; otherwise all active
 * sessions are checked. In either case, sessions whose decrypted no-update flag is set are closed,
 * and the result is Inactif if any checked session's decrypted project-name flag is false.
 * Otherwise a session count picks between ClotureNbSessionExceder and Active, and any exception is
 * logged and returned inside the result wrapper.
 */
using System.Runtime.CompilerServices;
using MyCipher.Database;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentityProvider.Abstraction.Interface;
using static MyCipher.Database.FonctionCryptageDb;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        #region attribution
        public static async Task<RetourAvecErreur<EnumEtatSession>> ValidateLicenceAsync(int idUser, string nomProjet, string machine, string description, bool correct)
        {
            try
            {

                // Récupérer les sessions de l'utilisateur connecté
                var sessions = GetCurrentContext().Sessions.Where(s => s.IdUser == idUser).ToList();

                // Grouper les sessions par projet
                var groupedByProject = sessions
                    .Where(s => MyEnumHelper.DsPersistanceToEnumEtatSessionEF(s.EtatSession) == EtatSessionEF.Active)
                    .ToList()
                    .GroupBy(a => a.NomProjet)
                    .ToList();

                // The state column is converted through MyEnumHelper, so the filter runs in memory
                // on the already loaded list.
                var sessionsActives = new HashSet<SessionEF>(sessions.Where(s => MyEnumHelper.DsPersistanceToEnumEtatSessionEF(s.EtatSession) == EtatSessionEF.Active));

                if (correct)
                {
                    // Vérifier si un projet existant correspond au nomProjet
                    var existingProject = groupedByProject.FirstOrDefault(p => p.Key == nomProjet);
                    if (existingProject != null)
                    {
                        //regarde si les session noupdate existe pour le projet

                        if (existingProject.Any(a => MyCryptoHelper.DecryptData(a.NoUpdateProject) == MyIdentityBddTag.BoolVrai))
                        {
                            // Closes only this project's sessions whose decrypted NoUpdateProject
                            // equals the stored true tag, passing the caller's description along.
                            await CloseSessionsAsync(GetCurrentContext(), existingProject.Where(a => MyCryptoHelper.DecryptData(a.NoUpdateProject) == MyIdentityBddTag.BoolVrai).ToList(), description);

                        }

                        // Runs on the in-memory group, so sessions just closed are still included;
                        // one false flag makes the whole project inactive.
                        if (existingProject.Any(a => MyCryptoHelper.DecryptData(a.CorrectNomProjet).ToBool() == false))
                        {
                            return RetourAvecErreurHelper.Create(EnumEtatSession.Inactif);
                        }
                    }
                }
                else
                {
                    // condition pour savoir si une licence a NoUpdate
                    if (sessionsActives.Any(a => MyCryptoHelper.DecryptData(a.NoUpdate).ToBool()))
                    {
                        // Same closing as the project branch, but over every active session of the
                        // user and using the NoUpdate flag.
                        await CloseSessionsAsync(GetCurrentContext(), sessionsActives.Where(a => MyCryptoHelper.DecryptData(a.NoUpdate).ToBool()).ToList(), description);
                    }

                    if (sessionsActives.Any(a => MyCryptoHelper.DecryptData(a.CorrectNomProjet).ToBool() == false))
                    {
                        return RetourAvecErreurHelper.Create(EnumEtatSession.Inactif);
                    }
                }

                // The set was built before the closing calls above, so sessions closed there are
                // still counted.
                var nombreSessionDistincteParMachine = sessionsActives.Count;

                // groupedByProject is non-empty exactly when sessionsActives is, so the count ends
                // up either 0 or the active total plus one.
                if (groupedByProject.Any())
                {
                    nombreSessionDistincteParMachine++;
                }

                // Example: one active session gives 1 + 1 = 2, so a call with correct false is
                // refused; with no active session the count stays 0 and Active is returned.
                if ((nombreSessionDistincteParMachine >= 2) && (correct == false))
                { return RetourAvecErreurHelper.Create(EnumEtatSession.ClotureNbSessionExceder); }

                return RetourAvecErreurHelper.Create(EnumEtatSession.Active);
            }
            catch (Exception ex)
            {
                // Logs a fixed method label, then the exception; the caller gets a result built
                // from the exception instead of a thrown error.
                Journal.EcrireJournal("MyIdenity.Serveur.Service.SQLiteLicenceHelper.AttributionLicenceAsync", EnumLog.Erreur);
                Journal.EcrireException(ex, null);
                return new RetourAvecErreur<EnumEtatSession>(ex, true);
            }
        }

        #endregion attribution
    }
}
