/*
 * Represents a running report in the task list, and the user can always stop it. When the user
 * asks to stop it, the code first asks for confirmation. It then sends the service a cancel
 * request for the report, identified by the task's token, along with a second token for the
 * Administrator product in the same project. If the service reports failure, the returned result
 * is shown.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using MyTranslation.FW;
using MyAdministrator.RUI.VueModele;


internal sealed class ReportStopTask : TacheEnCoursBaseVM
{
    internal ReportStopTask(Jeton jeton, DateTime dateDebutExecution, String nomTache, EnumEtatProgression enumEtatProgression, ServiceEcouteurProgrammationClient serviceProgrammation)
                        : base(jeton, dateDebutExecution, nomTache, null, enumEtatProgression, serviceProgrammation)
    {

    }

    internal Jeton Jeton => _Jeton;

    public override String TypeTache
    {
        get
        {
            return MyTranslation.FW.Traduction.rs_Report;
        }
    }

    public override Boolean CanArreter
    {
        get
        {
            return true;
        }
    }

    protected override async void ArreterExecute()
    {
        if (Prompt.ShowQuestion(String.Format(Traduction.rs_VVArreterReportX, NomTache)) == EnumDialogResult.Oui)
        {
            // The first token identifies the report to cancel. The second token reuses its project
            // name with the Administrator product's name and product value.
            var result = await this._ServiceProgrammation.AnnulerReport(this._Jeton, new Jeton(this._Jeton.NomProjet, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Administrator, false, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.NomEditeur), MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Administrator));
            if (!result.IsOperationReussie)
            {
                // Only a failed result is shown; a successful cancel gives no message.
                Prompt.ShowRetourAvecErreur(result);
            }
        }
    }
}
