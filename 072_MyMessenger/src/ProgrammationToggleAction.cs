/*
 * Adds a diffusion to a programmation, or removes it, as an undoable step; the constructor flag
 * fixes the direction. Each step first updates persistence through AjouterProgrammeToProgrammation
 * or SupprimerProgrammeToProgrammation. The call is keyed by the ProgrammationDiffusionVM's Nom
 * and by the diffusion's Identifiant and Nom. The step then updates the bound Programmes list and
 * calls RafraichirProgrammes. InternalUnDo performs the opposite pair, and GetLibelle picks its
 * text from the same flag.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Service.Serveur.Interface;
using MyMessenger.RUI.VueModele;
using MyTranslation.FW;

internal sealed class ProgrammationToggleAction : UndoRedoBase
{
    /// <summary>
    /// Despite its name, this holds the diffusion for both directions: the one to add when
    /// m_AjouterProgrammable is true, the one to remove otherwise.
    /// </summary>
    private readonly DiffusionLocal m_ProgrammableASupprimer;
    private readonly ProgrammationDiffusionVM m_ProgrammationDiffusionVM;
    private readonly bool m_AjouterProgrammable;
    private readonly PersistanceMySystemClientLectureMessenger m_PersistanceMySystemClientLecture;

    internal ProgrammationToggleAction(DiffusionLocal programmableASupprimer,
        ProgrammationDiffusionVM programmationDiffusionVM, bool ajouterProgrammable,
        PersistanceMySystemClientLectureMessenger persistanceMySystemClientLecture)
        : base()
    {
        this.m_ProgrammableASupprimer = programmableASupprimer;
        this.m_ProgrammationDiffusionVM = programmationDiffusionVM;
        this.m_AjouterProgrammable = ajouterProgrammable;
        this.m_PersistanceMySystemClientLecture = persistanceMySystemClientLecture;
    }

    protected override void InternalDo()
    {
        // Persistence is called before the in-memory list. If that call throws, Programmes is left
        // unchanged.
        if (this.m_AjouterProgrammable)
        {
            // An add always registers the entry as EnumTypeProgramme.Diffusion.
            this.m_PersistanceMySystemClientLecture.AjouterProgrammeToProgrammation(this.m_ProgrammationDiffusionVM.Nom, this.m_ProgrammableASupprimer.Identifiant,
                this.m_ProgrammableASupprimer.Nom, EnumTypeProgramme.Diffusion);
            this.m_ProgrammationDiffusionVM.ObjetBinded.Programmes.Add(this.m_ProgrammableASupprimer);
        }
        else
        {
            this.m_PersistanceMySystemClientLecture.SupprimerProgrammeToProgrammation(this.m_ProgrammationDiffusionVM.Nom, this.m_ProgrammableASupprimer.Identifiant,
                this.m_ProgrammableASupprimer.Nom);
            this.m_ProgrammationDiffusionVM.ObjetBinded.Programmes.Remove(this.m_ProgrammableASupprimer);
        }

        this.m_ProgrammationDiffusionVM.RafraichirProgrammes();
    }

    protected override void InternalUnDo()
    {
        // This mirrors InternalDo. An add is undone by a remove, and a remove is undone by a
        // re-add as EnumTypeProgramme.Diffusion. Both go through persistence and then the list.
        if (this.m_AjouterProgrammable)
        {
            this.m_PersistanceMySystemClientLecture.SupprimerProgrammeToProgrammation(this.m_ProgrammationDiffusionVM.Nom, this.m_ProgrammableASupprimer.Identifiant,
                this.m_ProgrammableASupprimer.Nom);
            this.m_ProgrammationDiffusionVM.ObjetBinded.Programmes.Remove(this.m_ProgrammableASupprimer);
        }
        else
        {
            this.m_PersistanceMySystemClientLecture.AjouterProgrammeToProgrammation(this.m_ProgrammationDiffusionVM.Nom, this.m_ProgrammableASupprimer.Identifiant,
                this.m_ProgrammableASupprimer.Nom, EnumTypeProgramme.Diffusion);
            this.m_ProgrammationDiffusionVM.ObjetBinded.Programmes.Add(this.m_ProgrammableASupprimer);
        }
        this.m_ProgrammationDiffusionVM.RafraichirProgrammes();
    }

    /// <summary>
    /// This returns true unconditionally.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // For example, removing diffusion "A" from programmation "P" formats
        // rs_RemoveDiffusionToProgrammation with {0} = "A" and {1} = "P". An add uses
        // rs_AddDiffusionToProgrammation with the same arguments.
        if (!this.m_AjouterProgrammable)
        {
            return string.Format(Traduction.rs_RemoveDiffusionToProgrammation, this.m_ProgrammableASupprimer.Nom, this.m_ProgrammationDiffusionVM.Nom);
        }

        return string.Format(Traduction.rs_AddDiffusionToProgrammation, this.m_ProgrammableASupprimer.Nom, this.m_ProgrammationDiffusionVM.Nom);
    }
}
