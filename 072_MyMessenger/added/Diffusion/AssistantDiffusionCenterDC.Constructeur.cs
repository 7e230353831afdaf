using MyKernel.RUI.VueModele;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele.MyEnum;

namespace MyMessenger.RUI.VueModele;

public sealed partial class AssistantDiffusionCenterDC : AssistantBaseDC<EnumEtapeAssistantDiffusionCenter>, IServiceExpeditionCallBack
{
    /// <summary>
    /// OK of the wizard saves as its save command does.
    /// </summary>
    protected override void Appliquer() => SaveProjet();
}
