using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyTranslation.FW;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        internal static RetourAvecErreur UpdateGroupCategory(int idCompte, int idLicence, EnumLicence typeLicence, bool isInside, bool isAdd
            , EnumInside enumInside,string codeclefinterne)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    }


                    var licence = GetCurrentContext().Groupes
                        .Include(m=>m.GroupCategories)
                        .ThenInclude(m=>m.Category)
                        .FirstOrDefault(m => m.Id == idLicence && m.IdCompteGroup == idCompte);

                    var retour = FindCategory(GetCurrentContext(), idCompte, typeLicence, isInside, codeclefinterne);

                    if (licence == null)
                    {
                        return new RetourAvecErreur(false,"Licence en provenance des Categories introuvable");
                    }


                    if (!retour.IsOperationReussie)
                    {
                        return retour.ToRetourAvecErreur();
                    }

                    if (isAdd)
                    {
                        licence.Categories.Add(retour.Retour);
                    }
                    else
                    {
                        licence.Categories.Remove(retour.Retour);
                    }

                    GetCurrentContext().SaveChanges();

                    

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e);
            }



            
        }





        internal static RetourAvecErreur SetUserLocked(int idCompte, bool isLocked)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    var compte = GetCurrentContext().Users.First(m => m.Id == idCompte);
                    compte.IsLocked = isLocked;

                    GetCurrentContext().SaveChanges();
                    

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e);
            }
        }



        internal static RetourAvecErreur SetUserActive(int idCompte, bool b)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    var compte = GetCurrentContext().Users.First(m => m.Id == idCompte);
                    compte.IsActive = b;

                    GetCurrentContext().SaveChanges();
                    

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e);
            }
        }





        internal static RetourAvecErreur RenameGroup(int idlicence, string nom)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    var licence = GetCurrentContext().Groupes.First(m => m.Id == idlicence);
                    licence.Name = nom;

                    GetCurrentContext().SaveChanges();
                    

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e);
            }
        }

        #region standars



        internal static async Task<RetourAvecErreur> SaveAccountAsync(CompteDTO compteDTO)
        {
            return RetourAvecErreur.OperationReussie;
        }

        internal static async Task<RetourAvecErreur> AddLicenceAsync(int idCompte, string login, string password, bool isVerifierPassword)
        {
            return RetourAvecErreur.OperationReussie;
        }

#if VALIDATION_LICENCE_SANS_SESSION
        // Superseded by SQLiteLicenceHelper.ProjectSessionCheck.cs's ValidateLicenceAsync, which checks the user's sessions.
        internal static async Task<RetourAvecErreur<bool>> ValidateLicenceAsync(int idCompte, string login, string password, string sessionGuid, bool isPpasseAuthentificationWindows)
        {

            return new RetourAvecErreur<bool>(true);
        }
#endif

        private static async Task<RetourAvecErreur<EnumEtatSession>> GetSessionStateAsync(int idCompte, string login, string password, string sessionGuid, bool isPpasseAuthentificationWindows)
        {
            return new RetourAvecErreur<EnumEtatSession>(EnumEtatSession.SessionNonTrouve);
        }

        internal static async Task<RetourAvecErreur> RegisterLicenceAsync(int idCompte, string login, string password, bool isPpasseAuthentificationWindows)
        {
            if (idCompte != -1)
            {
                if (!await IsUtilisateurValideWithignoreUserActif(idCompte, password))
                {
                    return new RetourAvecErreur(true, "Pas verifier");
                }
            }
            else
            {
                if (!await IsUtilisateurValideWithignoreUserActif(login, password, isPpasseAuthentificationWindows))
                {
                    return new RetourAvecErreur(true, "Pas verifier");
                }
            }

            var compte =
                GetCurrentContext().Users.FirstOrDefault(m =>
                    m.Login == login);

            foreach (var session in compte.Sessions)
            {
                session.DateEtat = DateTime.Now;
                session.DateVerrouillage = null;
            }

            GetCurrentContext().SaveChanges();

            return RetourAvecErreur.OperationReussie;
        }

        private static async Task<RetourAvecErreur> CloseSessionsAsync(SerialContext dataContext, List<SessionEF> list, string sessionGuid)
        {
            if (!await IsUtilisateurValideWithignoreUserActif(dataContext.IdClient, dataContext.Password))
            {
                return new RetourAvecErreur(true, "Pas de deconnexion possible");
            }



            return RetourAvecErreur.OperationReussie;
        }
        #endregion
        #region version
        internal static async Task<RetourAvecErreur<Version>> GetVersionAsync()
        {
            return new RetourAvecErreur<Version>(null, "Non déterminé");
        }

        internal static async Task<  RetourAvecErreur<List<string>>> GetLicenceNamesAsync()
        {
            return new RetourAvecErreur<List<string>>(null, "Non déterminé");
        }

        internal static RetourAvecErreur<List<UserEF>> GetUsersWithLicences()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur((List<UserEF>)null, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    var compteEf = GetCurrentContext().Users;

                    var usersWithLicence = compteEf
                        .Where(x => x.Licences.Any(l => !string.IsNullOrEmpty(l.IdLicence)))
                        .Include(x => x.Licences)
                        .ThenInclude(u=>u.Category)
                        .ToList();

                    
                    return usersWithLicence.Create();
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<List<UserEF>>(e);
            }
        }

        internal static RetourAvecErreur<int> CountUsersWithLicences()
        {
            try
            {
                lock (syncLock)
                {
                    var resultCompteLicence = GetUsersWithLicences();

                    if (!resultCompteLicence.IsOperationReussie)
                    {
                        return resultCompteLicence.ToRetour<int>();
                    }
                    else
                    {
                        return resultCompteLicence.Retour.Count;
                    }
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<int>(e);
            }
        }
        #endregion
    }


}
