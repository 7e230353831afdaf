using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

public sealed partial class AssistantDiffusionCenterDC : AssistantBaseDC<EnumEtapeAssistantDiffusionCenter>, IServiceExpeditionCallBack
{
    /// <summary>
    /// The wizard over the opened project: a new Center diffusion is configured from its first
    /// step, an existing one is first chosen among the project's Center diffusions; the file and
    /// the sending follow.
    /// </summary>
    public AssistantDiffusionCenterDC(MessengerDC messengerDC, bool isNouvelleDiffusion, bool isAssistantCenterBE)
        : base(selecteur => GetEtapes(selecteur, isNouvelleDiffusion))
    {
        messenger = messengerDC;
        isExisting = isNouvelleDiffusion;
        isAssistantCenter = isAssistantCenterBE;
        diffusionSelector = new SelecteurUnique<IDiffusionBaseVM<DiffusionBase>>(string.Empty);
        regleSaisie = new RegleLambda(() => new RetourAvecErreur(diffusionSelector.SelectedItem is DiffusionVM, Traduction.rs_VeuillezSelectionnerUneDiffusion));
        ReglesEtape = [regleSaisie];
    }

    private static IEnumerable<EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>> GetEtapes(ISelecteur selecteur, bool isNouvelleDiffusion)
    {
        EnumEtapeAssistantDiffusionCenter premiere = isNouvelleDiffusion ? EnumEtapeAssistantDiffusionCenter.ConfigurationDiffusion : EnumEtapeAssistantDiffusionCenter.SelectionDiffusionModified;
        yield return new(1, premiere, e => e.GetLibelle(), selecteur);
        yield return new(2, EnumEtapeAssistantDiffusionCenter.ConfigurationFichier, e => e.GetLibelle(), selecteur);
        yield return new(3, EnumEtapeAssistantDiffusionCenter.UploadEtFin, e => e.GetLibelle(), selecteur);
    }

    /// <summary>
    /// OK of the wizard saves as its save command does.
    /// </summary>
    protected override void Appliquer() => SaveProjet();
}
