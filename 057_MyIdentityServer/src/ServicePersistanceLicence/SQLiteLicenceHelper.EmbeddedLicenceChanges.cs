/*
 * Applies licence attribution and release results to an account's embedded rows, and supplies the
 * account's embedded evaluation end date. Both methods work on the shared database context from
 * GetCurrentContext while holding syncLock. ApplyLicenceChanges queues its removals and additions,
 * commits them with one SaveChanges, then rereads the account's embedded rows with their licence
 * and group graphs. Both methods log any exception through Journal and return it inside the result
 * instead of throwing.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Server.EntityFramework;

namespace MyIdentity.Server.ServicePersistanceLicence;

public static partial class SQLiteLicenceHelper
{
    #region Embedded

    /// <summary>
    /// Returns the account's full embedded list after the changes, or an error result. Attribution
    /// and Liberation are each optional and skipped when null.
    /// </summary>
    internal static RetourAvecErreur<List<EmbeddedEF>?> ApplyLicenceChanges(SortieTraitementLicence traitementLicence, int idCompte)
    {
        try
        {
            // Serialises use of the shared context with any other code that locks syncLock.
            lock (syncLock)
            {   
                if (traitementLicence.Attribution != null)
                {
                    //get Embedded a mettre a jour ou a supprimer             
                    var embeddeds = GetCurrentContext().Embeddeds
                        .Include(e => e.Group).ThenInclude(g => g.GroupCategories).ThenInclude(gc => gc.Category)
                        .Include(e => e.Licence).ThenInclude(l => l.Category)
                        .Where(e => e.IdCompte == idCompte && e.Group != null && e.IdGroup != null && e.Licence == null && e.IdLicence == null);

                    // Rows that have a group but no licence are dropped before the new pairs are
                    // added, so an attribution pass replaces them rather than adding to them; the
                    // removal is only queued until SaveChanges.
                    GetCurrentContext().Embeddeds.RemoveRange(embeddeds);

                    //attribution licence
                    foreach (var item in traitementLicence.Attribution.Where(a => a.LicenceId != null))
                    {
                        var group = FindOrCreateGroup(item.Type, idCompte, GetCurrentContext(), item.IsLocatif, EnumInside.CanBeNotInsert, null);

                        // First throws when no licence row has this identifier, which sends the
                        // whole call to the catch block before anything is saved.
                        var licence = GetCurrentContext().Licences.Include(l => l.Category).First(l => l.IdLicence == item.LicenceId.ToString());

                        var embedded = new EmbeddedEF
                        {
                            IdCompte = idCompte,
                            Group = group,
                            IdGroup = group.Id,
                            Licence = licence,
                            IdLicence = licence.Id
                        };
                        GetCurrentContext().Embeddeds.Add(embedded);
                    }
                }

                if (traitementLicence.Liberation != null)
                {
                    foreach (var item in traitementLicence.Liberation)
                    {
                        // Matches on the licence identifier string alone and takes the first hit;
                        // identifiers with no matching row are ignored.
                        var embedded = GetCurrentContext().Embeddeds
                            .Include(l => l.Licence)
                            .ThenInclude(l => l.Category)
                            .FirstOrDefault
                            (e => e.Licence != null && e.Licence.IdLicence == item.ToString());

                        if (embedded != null)
                        {
                            // The licence row is deleted along with the embedded row, not just
                            // unlinked from it.
                            GetCurrentContext().Licences.Remove(embedded.Licence);
                            GetCurrentContext().Embeddeds.Remove(embedded);
                        }
                    }
                }

                GetCurrentContext().SaveChanges();

                // Rereads from the database so the caller gets the committed state, with
                // categories loaded for both the licence and the group.
                var eEF = GetCurrentContext().Embeddeds
                        .Include(e => e.Licence).ThenInclude(l => l.Category)
                        .Include(e => e.Group).ThenInclude(g => g.GroupCategories).ThenInclude(gc => gc.Category)
                        .Where(e => e.IdCompte == idCompte)
                        .ToList();

                return eEF!;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex, true);
        }
    }
    #endregion Embedded

    #region EmbeddedEndEvaluationDate

    internal static RetourAvecErreur<DateTime> GetEvaluationEndDate2(int idCompte)
    {
        try
        {
            lock (syncLock)
            {
                // First throws for an unknown account id, which comes back as an error result.
                var compte = GetCurrentContext().Comptes.First(c => c.Id == idCompte);

                if (!compte.EmbeddedEndEvaluationDate.HasValue)
                {
                    // The first request fixes the date; a call on day D with no stored date saves
                    // D plus ten days by the local clock, and later calls return that stored value
                    // unchanged.
                    compte.EmbeddedEndEvaluationDate = DateTime.Now.AddDays(10);
                    GetCurrentContext().SaveChanges();
                }
                return (DateTime)compte.EmbeddedEndEvaluationDate;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex, true);
        }
    }

    #endregion EmbeddedEndEvaluationDate
}
