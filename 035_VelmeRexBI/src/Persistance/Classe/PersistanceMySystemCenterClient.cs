/*
 * Reads and writes dashboards, dashboard folders and project palettes through the persistence
 * service held in _ServicePersistanceMySystem. Saving a dashboard follows one of two paths: a
 * file-based service saves locally, while any other service gets a fresh version id and a binary
 * item sent to the remote save. Loading returns the group converted to a dictionary group, or
 * copies the service's error into a typed result. Remote saves, renames, id updates and palette
 * saves pass the session Jeton.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Persistance.Classe.Theme;
using VelmeRex.BI.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exceptions;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Util;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Persistance.Classe;

public sealed partial class PersistanceMySystemCenterClient : PersistanceMySystemClientLecture, IPersistanceMySystemDashboard
{
    private PersistanceMySystemCenterClient(IServicePersistanceMySystemCallBack callback, ConfigurationMySystemBase configuration, Jeton jeton) :
        base(callback, configuration, jeton, false)
    {
    }

    /// <summary>
    /// Hands callers of the interface the same service object this class uses.
    /// </summary>
    IPersistanceMySystemSimple IPersistanceMySystemDashboard.ServicePersistanceMySystem => _ServicePersistanceMySystem;

    /// <summary>
    /// This is the only way to create an instance, because the constructor is private, and each
    /// call returns a new client.
    /// </summary>
    public static PersistanceMySystemCenterClient InstancierLectureEcriture(IServicePersistanceMySystemCallBack callback, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialised)
    {
        return new PersistanceMySystemCenterClient(callback, configuration, jeton);
    }

    public RetourAvecErreur<GroupePersistantDico> GetGroupePersistantDicoDashboard(Dashboard dashboard)
    {
        var groupeDasboardRetour = _ServicePersistanceMySystem.ChargerDashboard(dashboard.Nom, dashboard.GetPathDossierParent(), 0, dashboard.Identifiant);
        // On failure, Retour is not converted, and the error is copied into a RetourAvecErreur of
        // GroupePersistantDico.
        return groupeDasboardRetour.IsOperationReussie ? groupeDasboardRetour.Retour.ToGroupePersistantDico()
            : RetourAvecErreurHelper.ToRetour<GroupePersistantDico>(groupeDasboardRetour);
    }

    public IRetourAvecErreur EnregistrerDashboard(Dashboard dashboard, bool isRegenererCacheProjet)
    {
        // A file-based service returns the local save's result here and never reaches the version
        // regeneration below.
        if (_ServicePersistanceMySystem is ServicePersistanceMySystemFichierBase)
        {
            return this.EnregistrerDashboardLocal(dashboard, Jeton, 0, isRegenererCacheProjet, isRegenererCacheProjet);
        }
        // The new version id is generated before Enregistrer() runs, so the serialised bytes carry
        // it.
        dashboard.IdVersion.RegenererIdentifiant();
        // Bundles the id, name, parent path, parent id or full name, and the serialised dashboard
        // into one binary item.
        var itemPersistantBinaire = new ItemPersistantBinaire(dashboard.Identifiant, dashboard.Nom, dashboard.GetPathDossierParent(), dashboard.GetParentIdenfiantOuNomComplet(),
            dashboard.Enregistrer());
        return _ServicePersistanceMySystem.EnregistrerDashboardDistant(itemPersistantBinaire, isRegenererCacheProjet, Jeton);
    }

    public IRetourAvecErreur EnregistrerDashboardFromGroupePersistantDico(Dashboard aEnregistrer, GroupePersistantDico groupeModified, bool isAjout)
    {
        // The dashboard is first loaded from the modified group in Sauvegarde mode, then saved
        // with cache regeneration requested.
        aEnregistrer.Charger(groupeModified, EnumEnregistrerArgs.Sauvegarde);
        return EnregistrerDashboard(aEnregistrer, true);
    }

    public IRetourAvecErreur EnregistrerDashboardDossier(DashboardGroupe aEnregistrer)
    {
        // Delegates to the overload, passing 0 and false for its two extra arguments.
        return this.EnregistrerDashboardDossier(aEnregistrer, 0, false);
    }

    public IRetourAvecErreur RenommerDashboard(string nomDossier, string ancienNom, string nouveauNom, bool isDossier, string identifiant)
    {
        return _ServicePersistanceMySystem.RenommerDashboard(nomDossier, ancienNom, nouveauNom, isDossier, identifiant, Jeton);
    }

    public RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard)
    {
        return _ServicePersistanceMySystem.MettreAJourIdDashboard(ancienIdentifiant, nouvelIdentifiant, nomDashboard, Jeton);
    }

    public async Task<RetourAvecErreur<IReadOnlyList<string>>> GetDashboardsModifiedAsync(IEnumerable<Dashboard> dashboardsAVerifier)
    {
        // Sends only each dashboard's (Identifiant, IdVersion) pair, and the projection stays lazy
        // until the service enumerates it.
        return await _ServicePersistanceMySystem.GetDashboardsModifiedAsync(dashboardsAVerifier.Select(d => (d.Identifiant, d.IdVersion)));
    }

    public Task<RetourAvecErreur> ViderCacheProjetAsync()
    {
        return _ServicePersistanceMySystem.ViderCacheProjetAsync();
    }

    public Task<RetourAvecErreur> EnregistrerPalettesProjet(PalettesManager manager, ThemeProjet themeProjet)
    {
        // The manager and the project theme are each written into their own group, keyed by their
        // Cle, and both are turned into binary groups for one service call.
        var groupeManager = new GroupePersistantDico(manager.Cle);
        manager.Enregistrer(groupeManager, EnumEnregistrerArgs.Sauvegarde);
        var groupeProjet = new GroupePersistantDico(themeProjet.Cle);
        themeProjet.Enregistrer(groupeProjet, EnumEnregistrerArgs.Sauvegarde);
        return _ServicePersistanceMySystem.EnregistrerPalettesProjet(groupeManager.ToGroupePersistantBinaire(), groupeProjet.ToGroupePersistantBinaire(), Jeton);
    }

    /// <summary>
    /// The explicit implementation returns the inherited Jeton.
    /// </summary>
    Jeton IPersistanceMySystemDashboard.Jeton => Jeton;
}
