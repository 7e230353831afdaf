using System;
using Microsoft.EntityFrameworkCore;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.Server.EntityFramework;
using MyFile.Data.Helper;
using System.Collections.Generic;
using MyException.FW.Classe;
using System.Linq;
using GalroVik.FW.Classe;
using MyTranslation.FW;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        #region Methode static
        /// <summary>
        /// Méthode utilisée pour récupérer la date de fin d'évaluation embarquée d'un compte.
        /// </summary>
        /// <param name="identifiant">L'identifiant du compte</param>
        /// <returns>La date de fin d'évaluation, ou une erreur si le compte n'est pas trouvé</returns>
        internal static RetourAvecErreur<DateTime?> GetLicenceEndDate(int identifiant)
        {
            try
            {
                // Every access to the shared context goes through this lock, because an EF Core
                // DbContext must not be used by two threads at once.
                lock (syncLock)
                {
                    // First throws when the account does not exist, so a missing account comes
                    // back as an error rather than a null date. A null date means the account
                    // exists but has no embedded end date.
                    return new RetourAvecErreur<DateTime?>(GetCurrentContext().Comptes.First(c => c.Id == identifiant).EmbeddedEndEvaluationDate);
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and then returned inside the result, so callers never
                // receive an exception from these methods.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime?>(ex);
            }
        }

        /// <summary>
        /// Méthode utilisée pour récupérer une variable insérée simplement en base de données.
        /// </summary>
        /// <returns>La valeur de la variable</returns>
        internal static RetourAvecErreur<string?> GetBaseParameterValue()
        {
            try
            {
                lock (syncLock)
                {
                    // The file is checked before the context is used, so a missing database is
                    // reported as an error instead of being opened. A missing key gives a
                    // successful null value, not an error.
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return RetourAvecErreurHelper.CreateAvecErreur<string?>(null, Traduction.rs_BDDLicencesIntrouvable);
                    return RetourAvecErreurHelper.Create<string>(GetCurrentContext().Parametres.FirstOrDefault(p => p.Key == "TypeAccesDeclaration")?.Value);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string?>(ex);
            }
        }
        /// <summary>
        /// Méthode utilisée pour sauvegarder une variable simplement en base de données.
        /// </summary>
        /// <param name="value">La valeur de la variable</param>
        /// <returns>OperationReussie ou Erreur si la base de données est introuvable</returns>
        internal static RetourAvecErreur SetBaseParameterValue(string? value)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    // Only one row uses this key. It is created on the first write and updated
                    // afterwards.
                    ParametreBaseLicenceEF? result = GetCurrentContext().Parametres.FirstOrDefault(p => p.Key == "TypeAccesDeclaration");
                    if (result == null)
                    {
                        result = new ParametreBaseLicenceEF { Key = "TypeAccesDeclaration" };
                        GetCurrentContext().Parametres.Add(result);
                    }
                    result.Value = value;

                    // One SaveChanges call commits either the insert or the update. A null value
                    // is stored as is, so the setting is cleared rather than removed.
                    GetCurrentContext().SaveChanges();

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Récupérer une liste de projet en BDD
        /// </summary>
        /// <returns>La liste des projets en BDD</returns>
        public static RetourAvecErreur<List<ProjectEF>> GetProjects()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur<List<ProjectEF>>(null, Traduction.rs_BDDLicencesIntrouvable);
                    // The list is implicitly converted into a successful result. An empty table
                    // gives an empty list, not an error.
                    return GetCurrentContext().Projects.ToList();
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjectEF>>(ex);
            }
        }
        /// <summary>
        /// Récupérer une liste de projet en BDD
        /// </summary>
        /// <returns>La liste des projets en BDD du compte</returns>
        internal static RetourAvecErreur<List<ProjectEF>> GetProjectsByAccount(int identifiant)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur<List<ProjectEF>>(null, Traduction.rs_BDDLicencesIntrouvable);
                    // An account with no projects gives an empty list.
                    return GetCurrentContext().Projects.Where(c => c.IdCompte == identifiant).ToList();
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjectEF>>(ex);
            }
        }
        /// <summary>
        /// Récupérer une liste de projet en BDD
        /// </summary>
        /// <returns>La liste des projets en BDD du compte par défaut</returns>
        internal static RetourAvecErreur<List<ProjectEF>> GetUnassignedProjects()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur<List<ProjectEF>>(null, Traduction.rs_BDDLicencesIntrouvable);
                    // A project counts as unassigned when its account id is null or 0. Both forms
                    // are matched.
                    return GetCurrentContext().Projects.Where(c => c.IdCompte == null || c.IdCompte == 0).ToList();
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjectEF>>(ex);
            }
        }
        /// <summary>
        /// Méthode utilisée pour mettre à jour les informations d'un projet en base de données.
        /// </summary>
        /// <param name="projet">Les informations utiles du projet</param>
        internal static RetourAvecErreur UpdateProject(ProjectDTO projet)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    // Builds a detached entity from the DTO, then copies its values onto the
                    // tracked project so that SaveChanges sees the changes. First throws when no
                    // project has this Id, and the catch block turns that into an error result.
                    ProjectEntityMapper.Map(GetCurrentContext().Projects.First(p => p.Id == projet.Id), ProjectEntityMapper.Map(projet));
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }
        /// <summary>
        /// Sets the licence manager and the edition of the project of this name and path.
        /// </summary>
        internal static RetourAvecErreur ModifierGerantProjet(string nom, string path, string login, MyIdentity.BI.MyEnum.EnumEditionProduit edition)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    foreach (ProjectEF projet in GetCurrentContext().Projects.Where(p => p.Name == nom && p.LocalPath == path))
                    {
                        projet.GerantLicence = login;
                        projet.Edition = edition;
                    }
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }
        internal static RetourAvecErreur<ProjectEF> AddProject(ProjectDTO projet)
        {
            try
            {
                lock (syncLock)
                {
                    // Only the name, path and account are copied. The Id is set by the database
                    // during SaveChanges, so the returned entity carries it.
                    var projetEF = new ProjectEF { Name = projet.Nom, LocalPath = projet.Path, IdCompte = projet.IdCompte };
                    GetCurrentContext().Projects.Add(projetEF);
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreurHelper.Create<ProjectEF>(projetEF);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<ProjectEF>(ex);
            }
        }
        /// <summary>
        /// Méthode utilisée pour récupérer la liste des utilisateurs d'un compte.
        /// </summary>
        /// <param name="identifiant">L'identifiant du compte utilisé</param>
        /// <returns>Renvoi les utilisateurs et leurs licences</returns>
        internal static RetourAvecErreur<List<UserEF>?> GetActiveUsersWithLicences(int identifiant)
        {
            try
            {
                lock (syncLock)
                {
                    // Include and ThenInclude load each user's licences and their categories in
                    // the same query, so callers can read them once the context is no longer in
                    // use. A user must hold at least one licence whose category has TypeLicence 0.
                    // Users with no licences are left out.
                    return new RetourAvecErreur<List<UserEF>?>(GetCurrentContext().Users.Include(u => u.Licences)
                        .ThenInclude(l => l.Category)
                        .Where(u => u.IdCompte == identifiant && u.IsActive && !u.IsLocked && u.Licences.Any(l => l.Category!.TypeLicence == 0))
                        .ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserEF>?>(ex);
            }
        }
        /// <summary>
        /// Méthode utilisée pour récupérer la liste des utilisateurs actifs et non verrouillés d'un compte.
        /// </summary>
        /// <param name="identifiant">L'identifiant du compte utilisé</param>
        /// <returns>Renvoi les utilisateurs</returns>
        internal static RetourAvecErreur<List<UserEF>?> GetActiveUsersByAccount(int identifiant)
        {
            try
            {
                lock (syncLock)
                {
                    // Licences are not loaded here, so the returned users' licence collections are
                    // not filled in by this query.
                    return new RetourAvecErreur<List<UserEF>?>(GetCurrentContext().Users
                        .Where(u => u.IdCompte == identifiant && u.IsActive && !u.IsLocked)
                        .ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserEF>?>(ex);
            }
        }
        #endregion
    }
}
