/*
 * Renames a diffusion or a diffusion group as an undoable step. The constructor captures the
 * current name and the trimmed new name. InternalDo and InternalUnDo run the same sequence with
 * the names swapped. When the rename applies to the selection, the explorer entry is renamed. A
 * DiffusionCenterBE with a last-send date also gets its DistributionDTO fetched, renamed and
 * saved. The view model's Nom is then set and NotifierChangementNom is called.
 */
using System;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Interface;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyPersistanceCenter.Interface.Classes.DTO;

internal sealed partial class RenameDiffusionAction : UndoRedoBase
{
    private readonly IDiffusionBaseVM<DiffusionBase> m_ObjetVM;
    private readonly string m_NouveauNom;
    private readonly string m_AncienNom;
    private readonly ProjetMessengerDC m_ProjetMessengerDC;
    private readonly bool m_IsSelectionneToRename;
    /// <summary>
    /// Each TryGetRetour call overwrites this field, so it holds the last fetched DTO rather than
    /// one shared by Do and UnDo.
    /// </summary>
    private DistributionDTO? m_DistributionDTO;

    internal RenameDiffusionAction(IDiffusionBaseVM<DiffusionBase> objetVM, string nouveauNom,
        ProjetMessengerDC projetMessengerDC, bool isSelectionneToRename)
        : base()
    {
        this.m_ObjetVM = objetVM;
        // This is read before any change, so it is the name at construction time.
        this.m_AncienNom = objetVM.Nom;
        // The new name is trimmed, so " Ventes " becomes "Ventes". The explorer, the DTO and the
        // view model all receive the trimmed value.
        this.m_NouveauNom = nouveauNom.Trim();
        this.m_ProjetMessengerDC = projetMessengerDC;
        this.m_IsSelectionneToRename = isSelectionneToRename;
    }

    protected override void InternalDo()
    {
        DiffusionBase diffusionCourante = this.m_ObjetVM.ObjetBinded;
        if (this.m_IsSelectionneToRename)
        {
            // GetExplorateurDiffusion may return null. The explorer rename is then skipped, but
            // the DTO and view-model updates still run.
            this.m_ProjetMessengerDC.GetExplorateurDiffusion()?.RenommerDiffusion(diffusionCourante.GetPathParent(), this.m_AncienNom, this.m_NouveauNom,
                this.m_ObjetVM is DiffusionGroupeVM, this.m_ObjetVM.Identifiant);

            var diffusionCenter = diffusionCourante as DiffusionCenterBE;
            if (diffusionCenter is not null)
            {
                // Only a center diffusion that has already been sent, and whose lookup succeeds,
                // has its stored name rewritten. Other diffusions change only in the explorer and
                // the view model.
                if (diffusionCenter.DateDerniereExpedition is not null &&
                    this.m_ProjetMessengerDC.GetPersistanceCenter().GetDiffusionCenterById(this.m_ObjetVM.Identifiant).TryGetRetour(out this.m_DistributionDTO)
                   )
                {
                    this.m_DistributionDTO.Name = this.m_NouveauNom;
                    this.m_ProjetMessengerDC.GetPersistanceCenter().EnregistrerDiffusionCenter(this.m_DistributionDTO);
                }
            }
        }

        // The view model is renamed even when m_IsSelectionneToRename is false.
        this.m_ObjetVM.Nom = this.m_NouveauNom;
        this.NotifierChangementNom();
    }

    protected override void InternalUnDo()
    {
        DiffusionBase diffusionCourante = this.m_ObjetVM.ObjetBinded;
        if (this.m_IsSelectionneToRename)
        {
            // Same steps as InternalDo, with the new name as the source and the old name as the
            // target.
            this.m_ProjetMessengerDC.GetExplorateurDiffusion()?.RenommerDiffusion(diffusionCourante.GetPathParent(), this.m_NouveauNom, this.m_AncienNom,
                                       this.m_ObjetVM is DiffusionGroupeVM, this.m_ObjetVM.Identifiant);

            var diffusionCenter = diffusionCourante as DiffusionCenterBE;
            if (diffusionCenter is not null)
            {
                if (diffusionCenter.DateDerniereExpedition is not null &&
                    this.m_ProjetMessengerDC.GetPersistanceCenter().GetDiffusionCenterById(this.m_ObjetVM.Identifiant).TryGetRetour(out this.m_DistributionDTO)
                   )
                {
                    this.m_DistributionDTO.Name = this.m_AncienNom;
                    this.m_ProjetMessengerDC.GetPersistanceCenter().EnregistrerDiffusionCenter(this.m_DistributionDTO);
                }
            }


        }

        this.m_ObjetVM.Nom = this.m_AncienNom;
        this.NotifierChangementNom();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // For example, renaming "A" with " B " formats rs_RenommmerXEnY with "A" and "B".
        return string.Format(Traduction.rs_RenommmerXEnY, this.m_AncienNom, this.m_NouveauNom);
    }
}
