/*
 * Represents a running diffusion in the task list and lets the user cancel it. The constructor
 * stores the parent count and the source row identifier, and the stop command later passes both
 * back to the programming service to cancel the diffusion.
 */
using System;
using MyAdministrator.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

internal sealed partial class DiffusionTask : TacheEnCoursBaseVM
{
    private int _TotalParents;
    private string _RowUidSource;

    internal DiffusionTask(Jeton jeton, DateTime heureDebut, string nom, int totalParents, string rowUidSource, ProgrammationTask treeNode, EnumEtatProgression etat, ServiceEcouteurProgrammationClient serviceProgrammation) : base(jeton, heureDebut, nom, treeNode, etat, serviceProgrammation)
    {
        SetTotalParents(totalParents);
        SetRowUidSource(rowUidSource);
    }

    public override string TypeTache => Traduction.rs_Diffusion;
    public override bool CanArreter => Parent == null; // On ne peut arrêter directement que le traitement dont c'est l'origine. Ceux liés par Callback ne peuvent être arrêtés directement, il faut passer par le parent
    protected override async void ArreterExecute()
    {
        // Any answer other than OK to the confirmation leaves the diffusion running.
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VVArreterDiffusionX, NomTache)) != GalroVik.FW.MyEnum.EnumDialogResult.OK)
        {
            return;
        }

        // The cancellation is identified by the count and source row stored at construction, and a
        // failed result is shown to the user rather than thrown.
        RetourAvecErreur retour = await _ServiceProgrammation.AnnulerDiffusion(GetTotalParents(), GetRowUidSource());
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
        }
    }
}
