/*
 * Updates licence-store groups and their embedded licences through the shared context returned by
 * GetCurrentContext, with each operation run under syncLock and its changes written by one
 * SaveChanges call. Lookups use First, so an unknown SID or id throws. Every exception is logged
 * through Journal and returned inside a RetourAvecErreur rather than rethrown, so callers must
 * check the result.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.Server.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        internal static RetourAvecErreur RenameGroupBySid(string SID, string groupName)
        {
            try
            {
                lock (syncLock)
                {
                    // First throws when no group has this SID, which ends up as the error result.
                    var groupeEF = GetCurrentContext().Groupes.First(s => s.SID == SID);
                    groupeEF.Name = groupName;
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }
        internal static RetourAvecErreur<EmbeddedEF> AddEmbeddedLicence(int idGrpe)
        {
            try
            {
                lock (syncLock)
                {
                    // The account is read again by IdCompteGroup below, so the embedded entry's
                    // Compte comes from that query.
                    var groupeEF = GetCurrentContext().Groupes.Include(s => s.Compte).First(s => s.Id == idGrpe);

                    var compte = GetCurrentContext().Comptes.First(w => w.Id == groupeEF.IdCompteGroup);
                    var embedded = new EmbeddedEF
                    {
                        Group = groupeEF,
                        IdGroup = groupeEF.Id,
                        Compte = compte,
                        IdCompte = compte.Id,
                    };

                    GetCurrentContext().Embeddeds.Add(embedded);

                    // The new entry is returned only after saving, so a failed save returns the
                    // exception instead.
                    GetCurrentContext().SaveChanges();
                    return new RetourAvecErreur<EmbeddedEF>(embedded, true);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<EmbeddedEF>(ex, true);
            }
        }

        /// <summary>
        /// With add set, each listed entry is moved to the group; otherwise each is detached from
        /// any group and deleted if it has no Licence.
        /// </summary>
        internal static RetourAvecErreur SyncEmbeddedLicences(List<int> lstIdLicences, int idGrpe, bool add)
        {
            try
            {
                lock (syncLock)
                {
                    // The group is looked up even for a null or empty list, so an unknown idGrpe
                    // still returns an error.
                    var groupeEF = GetCurrentContext().Groupes.First(s => s.Id == idGrpe);
                    if (lstIdLicences != null && lstIdLicences.Count > 0)
                    {

                        if (add)
                        {
                            foreach (var item in lstIdLicences)
                            {
                                GetCurrentContext().Embeddeds.First(s => s.Id == item).Group = groupeEF;
                            }
                        }
                        else
                        {
                            foreach (var item in lstIdLicences)
                            {
                                var embeddedEF = GetCurrentContext().Embeddeds.Include(s => s.Licence).First(s => s.Id == item);
                                embeddedEF.Group = null;
                                // Detached entries that still hold a Licence are kept.
                                if (embeddedEF.Licence == null)
                                {
                                    GetCurrentContext().Embeddeds.Remove(embeddedEF);
                                }
                            }
                        }
                    }
                    // Any unknown entry id throws in the loop, so this SaveChanges is skipped for
                    // the whole call.
                    GetCurrentContext().SaveChanges();

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }
    }
}
