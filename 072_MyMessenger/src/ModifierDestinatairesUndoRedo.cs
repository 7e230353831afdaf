/*
 * Replaces a broadcast's recipients with a new selection as an undoable action. The constructor
 * snapshots the current recipients and turns each selected entry into a UtilisateurBaseHeritage.
 * It reuses the user from the project's user management when one is found and generates a new one
 * otherwise. A selected group that was already a recipient keeps its previous inheritance
 * settings. Do and undo rebuild the recipients in the view model and the bound model from the new
 * or the old snapshot. They then verify the broadcast rule, run a per-rule step over the
 * broadcast's rules and refresh the rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Search;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Undo/Redo de la modification des destinataires d'une diffusion.
/// </summary>
internal sealed partial class ModifierDestinatairesUndoRedo : UndoRedoBase
{
    #region Attributs

    private readonly ConstructionDiffusionVM m_ConstructionDiffusionVM;
    private readonly List<UtilisateurBaseHeritage> m_NouveauxDestinataires;
    private readonly List<UtilisateurBaseHeritage> m_AnciensDestinataires;

    #endregion

    #region Constructeurs

    internal ModifierDestinatairesUndoRedo(ConstructionDiffusionVM constructionDiffusionVM, List<SelectedUtilisateurBaseVM> selecteds, Projet projet)
    {
        m_ConstructionDiffusionVM = constructionDiffusionVM;
        // The snapshot is taken at construction, before any change, so undo restores the list as
        // it was when the action was built.
        m_AnciensDestinataires = m_ConstructionDiffusionVM.Destinataires
            .Select(DestinatairesCache.utilisateurBaseSelector ?? (DestinatairesCache.utilisateurBaseSelector = DestinatairesCache.Instance.GetUtilisateurBaseHeritage))
            .ToList();

        List<UtilisateurBaseHeritage> nouveauxDestinataires = new List<UtilisateurBaseHeritage>();
        foreach (SelectedUtilisateurBaseVM selected in selecteds)
        {
            GroupeHolder groupeHolder = new GroupeHolder();
            // A null result means the selected entry was not found in the project's user
            // management.
            UtilisateurBase utilisateurBase = selected.GetUtilisateurBaseDeGestionUtilisateurSiExiste(projet.GestionUtilisateurs);
            // If no user was found, a new one is generated from the selection. If a user was found
            // and is AD, it receives the identity-provider information from the selection. Any
            // other found user is used as is.
            if (utilisateurBase == null)
                utilisateurBase = selected.GenererNouvelUtilisateurBaseIdentityProviderFromSelection(projet);
            else if (utilisateurBase.IsAD)
                selected.AffecterInformationsUtilisateurIdentityProvider(utilisateurBase);

            UtilisateurBaseHeritage utilisateurHeritage = new UtilisateurBaseHeritage(utilisateurBase);
            // The as cast yields null for anything but a group, so only groups go through the
            // inheritance lookup.
            groupeHolder.groupe = utilisateurBase as UtilisateurGroupe;
            if (groupeHolder.groupe != null)
            {
                // The holder carries this iteration's group into EstMemeGroupe, and a new holder
                // is made for each selected entry.
                UtilisateurBaseHeritage existant = m_AnciensDestinataires.FirstOrDefault(groupeHolder.EstMemeGroupe);
                // The inheritance is copied only when a match exists and that match is a group.
                // For example, re-selecting a group that is already a recipient keeps its
                // settings, while a newly added group keeps the Heritage its wrapper was created
                // with.
                if (existant?.UtilisateurBase is UtilisateurGroupe)
                    utilisateurHeritage.Heritage.Copy(existant.Heritage, CopyArgs.Defaut);
            }
            nouveauxDestinataires.Add(utilisateurHeritage);
        }
        // The list is complete here, so repeated do and undo reuse these same
        // UtilisateurBaseHeritage objects.
        m_NouveauxDestinataires = nouveauxDestinataires;
    }

    #endregion

    #region Méthodes

    protected override void InternalDo()
    {
        // Both collections are emptied before they are refilled, so the recipients are replaced
        // rather than merged.
        m_ConstructionDiffusionVM.Destinataires.Clear();
        m_ConstructionDiffusionVM.ObjetBinded.NettoyerDestinataires();
        foreach (UtilisateurBaseHeritage destinataire in m_NouveauxDestinataires)
        {
            // Utilisateur instances get a user recipient view model, and every other kind gets a
            // group view model. Both branches add the same model object to the bound broadcast.
            if (destinataire.UtilisateurBase is Utilisateur)
            {
                UserDiffusionRecipientVM destinataireVM = new UserDiffusionRecipientVM(destinataire);
                m_ConstructionDiffusionVM.Destinataires.Add(destinataireVM);
                m_ConstructionDiffusionVM.ObjetBinded.AjouterDestinataire(destinataire);
            }
            else
            {
                HeritedGroupVM destinataireGroupeVM = new HeritedGroupVM(destinataire);
                m_ConstructionDiffusionVM.Destinataires.Add(destinataireGroupeVM);
                m_ConstructionDiffusionVM.ObjetBinded.AjouterDestinataire(destinataire);
            }
        }
        // The rules are handled only after the list is rebuilt: the broadcast rule is verified,
        // each broadcast rule is processed, then the rules are refreshed.
        m_ConstructionDiffusionVM.GetRegleDiffusion().Verifier();
        // Do applies the delegate held in undoRuleAction, which is TraiterRegleDo.
        EnumerableHelper.ForEach(m_ConstructionDiffusionVM.DiffusionVM.Regles,
            DestinatairesCache.undoRuleAction ?? (DestinatairesCache.undoRuleAction = DestinatairesCache.Instance.TraiterRegleDo));
        m_ConstructionDiffusionVM.RafraichirRegles();
    }

    protected override void InternalUnDo()
    {
        m_ConstructionDiffusionVM.Destinataires.Clear();
        m_ConstructionDiffusionVM.ObjetBinded.NettoyerDestinataires();
        // This is the same rebuild as do, but from the snapshot of the previous recipients.
        foreach (UtilisateurBaseHeritage destinataire in m_AnciensDestinataires)
        {
            if (destinataire.UtilisateurBase is Utilisateur)
            {
                UserDiffusionRecipientVM destinataireVM = new UserDiffusionRecipientVM(destinataire);
                m_ConstructionDiffusionVM.Destinataires.Add(destinataireVM);
                m_ConstructionDiffusionVM.ObjetBinded.AjouterDestinataire(destinataire);
            }
            else
            {
                HeritedGroupVM destinataireGroupeVM = new HeritedGroupVM(destinataire);
                m_ConstructionDiffusionVM.Destinataires.Add(destinataireGroupeVM);
                m_ConstructionDiffusionVM.ObjetBinded.AjouterDestinataire(destinataire);
            }
        }
        m_ConstructionDiffusionVM.GetRegleDiffusion().Verifier();
        // Undo applies the delegate held in redoRuleAction, which is TraiterRegleUndo.
        EnumerableHelper.ForEach(m_ConstructionDiffusionVM.DiffusionVM.Regles,
            DestinatairesCache.redoRuleAction ?? (DestinatairesCache.redoRuleAction = DestinatairesCache.Instance.TraiterRegleUndo));
        m_ConstructionDiffusionVM.RafraichirRegles();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModifierLesDestinataires;
    }

    #endregion

    [Serializable]
    private sealed partial class DestinatairesCache
    {
        /// <summary>
        /// Each delegate is null until its first use fills it from Instance.
        /// </summary>
        public static Func<IDestinataireDiffusion, UtilisateurBaseHeritage> utilisateurBaseSelector;
        public static Action<RegleBase> undoRuleAction;
        public static Action<RegleBase> redoRuleAction;
        public static readonly DestinatairesCache Instance = new DestinatairesCache();
    }

    private sealed partial class GroupeHolder
    {
        /// <summary>
        /// This is set once per selected entry, just before the old recipients are searched.
        /// </summary>
        public UtilisateurGroupe groupe;
    }
}
