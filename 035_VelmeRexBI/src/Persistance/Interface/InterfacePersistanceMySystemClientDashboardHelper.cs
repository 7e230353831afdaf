using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.Persistance.Classe;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Persistance;
using MyKernel.BI.BI.Persistance.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Persistance.Interface;

/// <summary>
/// Helpers pour persister les datas en utilisant le <see cref="MySystemServiceClient"/>
/// </summary>
public static partial class InterfacePersistanceMySystemClientDashboardHelper
{
    /// <summary>
    /// Charger le contenu du projet
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="projetPage"></param>
    /// <param name="manager"></param>
    /// <returns></returns>
    public static RetourAvecErreur ChargerProjetPage(this IPersistanceMySystemDashboard persistance, ProjetPage projetPage, IManagerReport manager)
    {
        // The theme must load first; if it fails, no dashboard is read and the project's dashboard
        // list is left untouched.
        RetourAvecErreur retour;
        //thème projet
        retour = persistance.ChargerThemeProjet(projetPage);
        if (!retour.IsOperationReussie)
            return retour;

        var dashboardsReponse = persistance.ChargerDashboards(manager, projetPage);
        if (!dashboardsReponse.TryGetRetour(out var dashboards))
        {
            return dashboardsReponse.ToRetourAvecErreur();
        }
        // Dashboards are appended, not replaced, so calling this twice on the same project
        // duplicates the list.
        projetPage.Dashboards.AddRange(dashboards.Liste);

        return RetourAvecErreur.OperationReussie;
    }
#if AUTRE_VERSION_PERSISTANCE
    /// <summary>
    /// Charger les thèmes du projet
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="projetPage"></param>
    /// <returns></returns>
    public static RetourAvecErreur ChargerThemeProjet(this IPersistanceMySystemDashboard persistance, ProjetPage projetPage)
    {
        // Palettes and themes are fetched in sequence inside one blocking call; the first failure
        // stops the chain and its error becomes the result.
        var palettesDataReponse = AsyncHelper.CallAndWait(async () =>
            {
                var palettes = await persistance.ServicePersistanceMySystem.ChargerPalettesAsync();
                if (palettes is null || !palettes.Value.IsOperationReussie)
                {
                    // A null reply carries no error of its own, so a fixed message is built;
                    // otherwise the service's own error is passed on.
                    return palettes is null
                        ? "Erreur lors du chargement des palettes".ToRetourAvecErreur<(GroupePersistantBinaire? palettes, GroupePersistantBinaire? theme)>()
                        : palettes.Value.ToRetourAvecErreurBase<ItemPersistantBinaire?, (GroupePersistantBinaire? palettes, GroupePersistantBinaire? theme)>();
                }

                var themes = await persistance.ServicePersistanceMySystem.ChargerThemesAsync();
                if (themes is null || !themes.Value.IsOperationReussie)
                {
                    return themes is null
                        ? "Erreur lors du chargement des thèmes".ToRetourAvecErreur<(GroupePersistantBinaire? palettes, GroupePersistantBinaire? theme)>()
                        : themes.Value.ToRetourAvecErreurBase<ItemPersistantBinaire?, (GroupePersistantBinaire? palettes, GroupePersistantBinaire? theme)>();
                }
                // Either group may be null on success; the caller then skips loading that part.
                return ((palettes.Value.Retour?.GroupePersistant, themes.Value.Retour?.GroupePersistant)).ToRetourAvecErreur();
            }
        );

        if (!palettesDataReponse.TryGetRetour(out var palettesData))
        {
            return palettesDataReponse.ToRetourAvecErreur();
        }
        //palettes projet
        if (palettesData.palettes is not null)
        {
            // Palettes load before the theme, and OwnerChargementFini runs even when neither group
            // came back, so the theme is always linked to the palette manager.
            projetPage.PalettesManager.Charger(palettesData.palettes.Value);
        }
        if (palettesData.theme is not null)
        {
            projetPage.Theme.Charger(palettesData.theme.Value);
        }
        projetPage.Theme.OwnerChargementFini(projetPage.PalettesManager);
        return RetourAvecErreur.OperationReussie;
    }
#endif

    /// <summary>
    /// Builds a temporary root folder from the dashboard index; its direct children are detached
    /// from it before it is returned.
    /// </summary>
    private static RetourAvecErreur<DashboardGroupe> ChargerDashboards(this IPersistanceMySystemDashboard persistance, IManagerReport manager, ProjetPage projetPage)
    {
        var resultat = persistance.ServicePersistanceMySystem.ChargerDashboardIndex();

        if (!resultat.IsOperationReussie)
            return resultat.ToRetour<DashboardGroupe>();

        // The dictionary is consumed while the tree is built: each Get...AndRemove takes entries
        // out of it.
        var collection = resultat.Retour.ToGroupePersistantDico();

        var rootDossier = new DashboardGroupe(Resource.DashboardsDenomination, null);

        ChargerDashboardRec(projetPage, collection, rootDossier, manager);

        // Top-level items are unparented because the root is only a container, so their parent
        // path stays empty.
        foreach (var item in rootDossier.Liste)
            item.Parent = null;

        return rootDossier;
    }

    private static void ChargerDashboardRec(ProjetPage projetPage, GroupePersistantDico collection, DashboardGroupe dossier, IManagerReport manager)
    {
        // Folders are read before dashboards at each level, so the same order applies at every
        // depth.
        ChargerDashboardRec(collection, dossier, manager, projetPage);
        ChargerDashboardRecCharger(collection, dossier, manager, projetPage);
    }

    private static void ChargerDashboardRec(GroupePersistantDico collection, DashboardGroupe dossier, IManagerReport manager, ProjetPage projetPage)
    {
        var listeDossier = collection.GetGroupeListAndRemove(DashboardGroupe.XmlKey);//Dossier
        if (listeDossier is not null)
            foreach (var groupe in listeDossier)
            {
                // Each folder entry is assumed to be a GroupePersistantDico; any other type throws
                // an invalid cast.
                GroupePersistantDico groupeDossier = (GroupePersistantDico)groupe;

                // The name is removed from the group before Charger so it is not read again as an
                // ordinary property.
                var newDossier = new DashboardGroupe(groupeDossier.GetProprieteAndRemove(ItemPersistantBinaire.XmlKeyNom), dossier);
                newDossier.Charger(groupeDossier);
                dossier.Liste.Add(newDossier);

                // Recurses into the subfolder with the new folder as parent, so the tree depth
                // follows the stored nesting.
                ChargerDashboardRec((GroupePersistantDico)groupe, newDossier, manager, projetPage);
                ChargerDashboardRecCharger((GroupePersistantDico)groupe, newDossier, manager, projetPage);
            }
    }
    private static void ChargerDashboardRecCharger(GroupePersistantDico collection, DashboardGroupe dossier, IManagerReport manager, ProjetPage projetPage)
    {
        var listeDashboard = collection.GetGroupeListAndRemove(Dashboard.XmlKey);//Dashboard
        if (listeDashboard is not null)
            foreach (GroupePersistantDico groupeDash in listeDashboard)
            {
                //on charge le dashboard
                Dashboard dashboard = new Dashboard(groupeDash.GetProprieteAndRemove(ItemPersistantBinaire.XmlKeyNom), dossier, manager, projetPage.PalettesManager, projetPage.Theme);
                // Dashboards get the project's palette manager and theme, so the theme must
                // already be loaded, which ChargerProjetPage ensures.
                dashboard.Charger(groupeDash);

                dossier.Liste.Add(dashboard);
            }
    }
    /// <summary>
    /// Charger le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="dashboard"></param>
    /// <returns></returns>
    public static RetourAvecErreur ChargerDashboard(this IPersistanceMySystemDashboard persistance, Dashboard dashboard, bool isForcer = false)
    {
        // Skips the service call when already loaded unless isForcer is set; a failed load leaves
        // IsCharged false so the next call retries.
        if (!dashboard.IsCharged || isForcer)
        {
            var retour = dashboard.ChargerDepuisPersistance(persistance.ServicePersistanceMySystem);

            if (retour.IsOperationReussie)
                dashboard.IsCharged = true;

            return retour.ToRetourAvecErreur();
        }
        return RetourAvecErreur.OperationReussie;
    }
    /// <summary>
    /// Enregistrer le dashboard en local
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="dashboard"></param>
    /// <param name="jeton"></param>
    /// <param name="niveauHeritage"></param>
    /// <param name="isAjout"></param>
    /// <param name="isEnregistrerAncetre"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static RetourAvecErreur EnregistrerDashboardLocal(this IPersistanceMySystemDashboard persistance, Dashboard dashboard, Jeton jeton, int niveauHeritage, bool isAjout = false, bool isEnregistrerAncetre = false, EnumEnregistrerArgs args = EnumEnregistrerArgs.Fichier)
    {
        try
        {
            // The level to save is set on the dashboard for the duration of Enregistrer and reset
            // to -1 in finally, even on error or exception.
            dashboard.SetNiveauAEnregistrer(niveauHeritage);

            // Locked dashboards and any non-zero level are written as extensions; only an unlocked
            // level 0 is stored locally.
            var isJetonNecessaire = dashboard.InfoExtension.IsVerrouilled || niveauHeritage != 0;
            // Level 0 or below maps to the dashboard's full inheritance depth; otherwise it is
            // depth minus level, e.g. depth 3 and level 1 give 2.
            var niveauOriginal = niveauHeritage <= 0
                ? dashboard.InfoExtension.Heritage.GetNiveauHeritage() : dashboard.InfoExtension.Heritage.GetNiveauHeritage() - niveauHeritage;

            var retour = persistance.ServicePersistanceMySystem.EnregistrerDashboardLocal(new ItemPersistantBinaire(dashboard.Identifiant, dashboard.Nom, dashboard.GetPathDossierParent(), dashboard.Parent?.Identifiant, dashboard.Enregistrer(args))
                , niveauOriginal
#if AUTRE_VERSION_PERSISTANCE
                , isJetonNecessaire ? EnumTypeStockageFichier.Extension : EnumTypeStockageFichier.Local
#endif
                );
            if (!retour.IsOperationReussie)
                return retour;

            // With isEnregistrerAncetre, the save recurses one level up until it reaches the
            // inheritance depth, stopping at the first failure.
            if (isEnregistrerAncetre)
                if (niveauHeritage < dashboard.InfoExtension.Heritage.GetNiveauHeritage())
                    return persistance.EnregistrerDashboardLocal(dashboard, jeton, niveauHeritage + 1, isAjout, isEnregistrerAncetre: true, args: EnumEnregistrerArgs.Fichier);

            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            // Restores the "no level" marker so later saves start from a clean state.
            dashboard.SetNiveauAEnregistrer(-1);
        }
    }
    /// <summary>
    /// Enregistrer le dashboard dossier en local
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="dashboard"></param>
    /// <param name="niveauHeritage"></param>
    /// <param name="isEnregistrerAncetre"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static RetourAvecErreur EnregistrerDashboardDossier(this IPersistanceMySystemDashboard persistance, DashboardGroupe dashboard, int niveauHeritage, bool isEnregistrerAncetre = false, EnumEnregistrerArgs args = EnumEnregistrerArgs.Fichier)
    {
        try
        {
            dashboard.SetNiveauAEnregistrer(niveauHeritage);

            // Same storage rule as for dashboards: lock or non-zero level means extension.
            var isJetonNecessaire = dashboard.InfoExtension.IsVerrouilled || niveauHeritage != 0;
            var niveauOriginal = niveauHeritage <= 0
                ? dashboard.InfoExtension.Heritage.GetNiveauHeritage() : dashboard.InfoExtension.Heritage.GetNiveauHeritage() - niveauHeritage;

            var retourIdParent = dashboard.Parent?.Identifiant;
            // Folders without an identifier fall back to the parent's full name as its key.
            if (retourIdParent.IsStringNullOrEmpty())
                retourIdParent = dashboard.Parent?.NomComplet;

            // Unlike EnregistrerDashboardLocal, the storage type comes before the level in this
            // call.
            var retour = persistance.ServicePersistanceMySystem.EnregistrerDashboardDossier(new ItemPersistantBinaire(dashboard.Identifiant, dashboard.Nom, dashboard.GetPathDossierParent(), retourIdParent, dashboard.Enregistrer(args))
#if AUTRE_VERSION_PERSISTANCE
                , isJetonNecessaire ? EnumTypeStockageFichier.Extension : EnumTypeStockageFichier.Local
                , niveauOriginal);
#else
                , niveauHeritage: niveauOriginal);
#endif
            if (!retour.IsOperationReussie)
                return retour;

            if (isEnregistrerAncetre)
                if (niveauHeritage < dashboard.InfoExtension.Heritage.GetNiveauHeritage())
                    return persistance.EnregistrerDashboardDossier(dashboard, niveauHeritage + 1, true, args: EnumEnregistrerArgs.Fichier);

            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            dashboard.SetNiveauAEnregistrer(-1);
        }
    }
    /// <summary>
    /// Supprimer le dashboard 
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="dashboardBase"></param>
    /// <returns></returns>
    public static IRetourAvecErreur SupprimerDashboardBase(this IPersistanceMySystemDashboard persistance, DashboardBase dashboardBase)
        => dashboardBase switch
        {
            Dashboard d => persistance.SupprimerDashboard(d),
            DashboardGroupe g => persistance.SupprimerDashboardDossier(g),
            _ => RetourAvecErreur.OperationReussie,
        };
    /// <summary>
    /// Supprimer le dashboard 
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="aSupprimer"></param>
    /// <returns></returns>
    public static IRetourAvecErreur SupprimerDashboard(this IPersistanceMySystemDashboard persistance, Dashboard aSupprimer)
    {
        var idParent = aSupprimer.GetPathDossierParent();

        // Deletes at every inheritance level from 0 up to and including the depth, stopping at the
        // first failure; levels already deleted are not restored.
        for (var i = 0; i <= aSupprimer.InfoExtension.Heritage.GetNiveauHeritage(); i++)
        {
            var retour = persistance.ServicePersistanceMySystem.SupprimerDashboard(aSupprimer.Nom, idParent, aSupprimer.Identifiant, persistance.Jeton, i);
            if (!retour.IsOperationReussie)
                return retour;
        }

        return RetourAvecErreur.OperationReussie;
    }
    /// <summary>
    /// Déplacer le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="aDeplacer"></param>
    /// <param name="nouveauParent"></param>
    /// <returns></returns>
    public static IRetourAvecErreur DeplacerDashboard(this IPersistanceMySystemDashboard persistance, DashboardBase aDeplacer, DashboardGroupe? nouveauParent)
    {
        // A null new parent means a move to the root, sent as an empty name and a null identifier.
        var parentNom = nouveauParent is null ? string.Empty : nouveauParent.NomComplet;
        return persistance.ServicePersistanceMySystem.DeplacerDashboard(aDeplacer.NomComplet, parentNom, aDeplacer.Identifiant, nouveauParent?.Identifiant, persistance.Jeton);
    }
    /// <summary>
    /// Déplacer le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="aDeplacer"></param>
    /// <param name="nouveauParent"></param>
    /// <returns></returns>
    public static IRetourAvecErreur DeplacerDossierDashboard(this IPersistanceMySystemDashboard persistance, DashboardBase aDeplacer, DashboardGroupe? nouveauParent)
    {
        // Same root convention as DeplacerDashboard, using the folder move service.
        var parentNom = nouveauParent is null ? string.Empty : nouveauParent.NomComplet;
        return persistance.ServicePersistanceMySystem.DeplacerDossierDashboard(aDeplacer.NomComplet, parentNom, aDeplacer.Identifiant, nouveauParent?.Identifiant, persistance.Jeton);
    }
    /// <summary>
    /// Supprimer le dashboard dossier
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="aSupprimer"></param>
    /// <returns></returns>
    public static IRetourAvecErreur SupprimerDashboardDossier(this IPersistanceMySystemDashboard persistance, DashboardGroupe aSupprimer)
    {
        var idParent = aSupprimer.GetPathDossierParent();

        // Passes the identifiers of all dashboards found in the folder so the service can remove
        // them along with it.
        return persistance.ServicePersistanceMySystem.SupprimerDashboardDossier(aSupprimer.Nom, idParent, aSupprimer.Liste.EnumererDashboards().Select(d => d.Identifiant).ToList(), persistance.Jeton, aSupprimer.Identifiant);
    }
    /// <summary>
    /// Verrouiller le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="idDashboard"></param>
    /// <returns></returns>
    public static IRetourAvecErreur VerrouillerDashboard(this IPersistanceMySystemDashboard persistance, string idDashboard)
        => persistance.ServicePersistanceMySystem.VerrouillerDashboard(idDashboard, persistance.Jeton);
    /// <summary>
    /// Verrouiller le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="idDashboard"></param>
    /// <returns></returns>
    public static async Task<RetourAvecErreur> VerrouillerDashboardAsync(this IPersistanceMySystemDashboard persistance, string idDashboard)
        => await persistance.ServicePersistanceMySystem.VerrouillerDashboardAsync(idDashboard, persistance.Jeton);
    /// <summary>
    /// Déverrouiller le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="idDashboard"></param>
    /// <returns></returns>
    public static IRetourAvecErreur DeverrouillerDashboard(this IPersistanceMySystemDashboard persistance, string idDashboard)
        => persistance.ServicePersistanceMySystem.DeverrouillerDashboard(idDashboard, persistance.Jeton);
    /// <summary>
    /// Déverrouiller le dashboard
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="idDashboard"></param>
    /// <returns></returns>
    public static async Task<RetourAvecErreur> DeverrouillerDashboardAsync(this IPersistanceMySystemDashboard persistance, string idDashboard)
        => await persistance.ServicePersistanceMySystem.DeverrouillerDashboardAsync(idDashboard, persistance.Jeton);
    /// <summary>
    /// Obtenir les dashboards verrouillés
    /// </summary>
    /// <param name="persistance"></param>
    /// <returns></returns>
    public static Dictionary<string, Jeton> GetDashboardsVerrouilled(this IPersistanceMySystemDashboard persistance)
        => persistance.ServicePersistanceMySystem.GetDashboardsVerrouilled().Retour;
}
