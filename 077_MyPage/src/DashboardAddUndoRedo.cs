/*
 * Adds a dashboard or a dashboard folder view model to a project page as an undoable action, and
 * can save it through the persistence client. When saving is requested for a dashboard, the
 * constructor first makes the logged-in user its owner in the rights list. Do inserts the view
 * model into the root list or its parent's list, re-sorts that list, and then saves. Undo removes
 * it from the view-model and bound model lists and deletes it from persistence. A failed save or
 * delete shows the error and sets IsAborted.
 */
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Persistance.Interface;
using VelmeRex.BI.Persistance.Classe;
using VelmeRex.BI.Classe;
using MyException.FW.Interface;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Securite.Classe;

internal sealed class DashboardAddUndoRedo : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly IDashboardBaseVM<DashboardBase> _dashboardBaseVM;
    private readonly ProjetPageDC _projetPageDC;
    private readonly bool _ajouterSauvegarder;

    public DashboardAddUndoRedo(IDashboardBaseVM<DashboardBase> dashboardBaseVM, ProjetPageDC projetPageDC, bool ajouterSauvegarder)
    {
        _dashboardBaseVM = dashboardBaseVM;
        _projetPageDC = projetPageDC;
        _ajouterSauvegarder = ajouterSauvegarder;

        // Only dashboards get an owner entry, never folders. Any entry found for the user's
        // identifier is removed first, so the user is added once, with the Proprietaire right.
        if (ajouterSauvegarder && _dashboardBaseVM is DashboardVM)
        {
            Utilisateur utilisateurLogged = projetPageDC.GetSourceProjet().UtilisateurLogged;

            if (dashboardBaseVM.Droit.DroitUtilisateursBase.Contains(utilisateurLogged.Identifiant))
            {
                dashboardBaseVM.Droit.DroitUtilisateursBase.Remove(utilisateurLogged.Identifiant);
            }

            dashboardBaseVM.Droit.DroitUtilisateursBase.Add(new ItemDroitUtilisateurBase(utilisateurLogged, EnumDroit.Proprietaire));
        }
    }

    protected override void InternalDo()
    {
        // With no parent the item belongs to the page's root list; otherwise it goes into its
        // parent's list, and either list is re-sorted after the add.
        if (_dashboardBaseVM.Parent == null)
        {
            _projetPageDC.Dashboards.Add(_dashboardBaseVM);
            _projetPageDC.Dashboards.TrierDashboards();
        }
        else
        {
            _dashboardBaseVM.Parent.Liste.Add(_dashboardBaseVM);
            _dashboardBaseVM.Parent.Liste.TrierDashboards();
        }

        PersistanceMySystemCenterClient? velmeRexPersistanceClient = _projetPageDC.GetPersistanceCenter();
        // Saving and selection happen only when a client exists and saving was requested;
        // otherwise the add stays in memory.
        if (velmeRexPersistanceClient != null && _ajouterSauvegarder)
        {
            _dashboardBaseVM.IsSelected = true;

            // A Dashboard is saved with EnregistrerDashboard; any other bound object is handled as
            // a DashboardGroupe.
            if (_dashboardBaseVM.ObjetBinded is Dashboard dashboard)
            {
                IRetourAvecErreur retour = velmeRexPersistanceClient.EnregistrerDashboard(dashboard, true);

                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    IsAborted = true;
                }
            }
            else
            {
                DashboardGroupe? dashboardGroupe = _dashboardBaseVM.ObjetBinded as DashboardGroupe;

                IRetourAvecErreur retour = velmeRexPersistanceClient.EnregistrerDashboardDossier(dashboardGroupe!);

                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    IsAborted = true;
                }
            }
        }
    }

    protected override void InternalUnDo()
    {
        if (_dashboardBaseVM.Parent == null)
        {
            _projetPageDC.Dashboards.Remove(_dashboardBaseVM);
        }
        else
        {
            _dashboardBaseVM.Parent.Liste.Remove(_dashboardBaseVM);
        }

        _dashboardBaseVM.IsSelected = false;

        // The bound model object is also removed, from the page's root model list or from the
        // parent's bound list.
        if (_dashboardBaseVM.Parent == null)
        {
            _projetPageDC.ObjetBinded.Dashboards.Remove(_dashboardBaseVM.ObjetBinded);
        }
        else
        {
            _dashboardBaseVM.Parent.ObjetBinded.Liste.Remove(_dashboardBaseVM.ObjetBinded);
        }

        PersistanceMySystemCenterClient? velmeRexPersistanceClient = _projetPageDC.GetPersistanceCenter();
        // Without a persistence client, undo stops after the in-memory removal.
        if (velmeRexPersistanceClient == null)
        {
            return;
        }

        // Deletion runs whenever a client exists, whatever the save flag was at construction.
        if (_dashboardBaseVM.ObjetBinded is DashboardGroupe dashboardGroupe)
        {
            IRetourAvecErreur retour = velmeRexPersistanceClient.SupprimerDashboardDossier(dashboardGroupe);

            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                IsAborted = true;
            }
        }
        else
        {
            IRetourAvecErreur retour = velmeRexPersistanceClient.SupprimerDashboard((Dashboard)_dashboardBaseVM.ObjetBinded);

            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                IsAborted = true;
            }
        }
    }

    /// <summary>
    /// Always reports the action as useful.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label follows the view model type: dashboard for DashboardVM, folder otherwise.
        if (_dashboardBaseVM is DashboardVM)
        {
            return Traduction.rs_AjouterDashboard;
        }

        return Traduction.rs_AjouterDossier;
    }
}
