using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Regles;

namespace MyMessenger.RUI.VueModele.MyDiffusionVM;

/// <summary>
/// A diffusion's editor and its rules: the editor is built on first use and then kept with the
/// diffusion, so every screen that opens the diffusion shares it.
/// </summary>
public sealed partial class DiffusionVM
{
    private ConstructionDiffusionVM? _constructionDiffusionVM;
    private RegleContientTypeGraphePbDiffusion? _regleContientTypeGraphePbDiffusion;

    public bool AssociedVueModele => _constructionDiffusionVM != null;

    public ConstructionDiffusionVM ConstructionDiffusionVM => _constructionDiffusionVM ??= new ConstructionDiffusionVM(this, _projet);

    public ConstructionDiffusionVM GetConstructionDiffusionVM() => ConstructionDiffusionVM;

    public ConstructionDiffusionVM GetConstructionDiffusion() => ConstructionDiffusionVM;

    public void Initialiser(ConstructionDiffusionVM constructionDiffusionVM) => _constructionDiffusionVM = constructionDiffusionVM;

    public void InitialiserConstructionDiffusion(ConstructionDiffusionVM constructionDiffusionVM) => Initialiser(constructionDiffusionVM);

    public EnumTypeDiffusion Type => ObjetBinded.Type;

    public bool IsDiffusionPublique
    {
        get => ObjetBinded.IsDiffusionPublic;
        set => ObjetBinded.IsDiffusionPublic = value;
    }

    /// <summary>
    /// The job's own blocking rule (recipients, files, sender), built by its editor.
    /// </summary>
    public RegleBase RegleDiffusionValide => ConstructionDiffusionVM.GetRegleDiffusion();

    public RegleBase ReglesDiffusion => RegleDiffusionValide;

    public RegleBase RegleContientTypeGraphePbDiffusion => _regleContientTypeGraphePbDiffusion ??= new RegleContientTypeGraphePbDiffusion(this);

    /// <summary>
    /// A job sent by a programmation runs unattended.
    /// </summary>
    public bool IsDiffusionAuto() => ConstructionDiffusionVM.IsPlannifierEnvoiDansProgrammationUndoRedo;

    public bool IsDiffusionLocal() => AssociedVueModele;

    public ConstructionDiffusionVM DiffusionLocal() => ConstructionDiffusionVM;

    public bool IsServiceExpeditionActif() => AssociedVueModele && ConstructionDiffusionVM.ServiceExpeditionClient != null;

    public ConstructionDiffusionVM GetServeurMessenger() => ConstructionDiffusionVM;

    public bool IsUsingCenter() => Type is EnumTypeDiffusion.Center or EnumTypeDiffusion.CenterBE;

    public ConstructionDiffusionVM ObtenirUploadCenter() => ConstructionDiffusionVM;

    /// <summary>
    /// The Center takes the job's tasks in hand only when the project names its Center.
    /// </summary>
    public RegleBase GetReglePriseEnChargeAutomatiqueDesTaches() => new RegleLambda(
        () => new MyException.FW.Classe.RetourAvecErreur(!string.IsNullOrEmpty(_projet.ObjetBinded.CheminCenter), MyTranslation.FW.Traduction.rs_PriseEnChargeAutomatiqueDesTachesParCenter),
        MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone.Warning) { RegleID = DiffusionValidationRule.ReglePriseEnChargeTacheParCenter };

    /// <summary>
    /// The recipients take their tasks in hand through the link that the information e-mail
    /// gives them.
    /// </summary>
    public RegleBase GetReglePriseEnChargeAutomatiqueDesTachesDestinataireUrlIsFilled() => new RegleLambda(
        () => new MyException.FW.Classe.RetourAvecErreur(ObjetBinded.EmailInformation.Corps?.Contains(EnumVariablesHelper.GetLibelle(EnumVariables.LinkCenterBE), StringComparison.OrdinalIgnoreCase) == true,
            MyTranslation.FW.Traduction.rs_PriseEnChargeAutomatiqueDesTachesParDestinataire),
        MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone.Warning) { RegleID = DiffusionValidationRule.ReglePriseEnChargeTacheParDestinataire };
}
