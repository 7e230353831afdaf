/*
 * Builds the three steps of the diffusion wizard, numbered 1 to 3, each with a label function and
 * this assistant as owner. Being an iterator, each enumeration creates new step objects and reads
 * _isDiffusionOuPublicationDoc at that moment.
 */
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele.MyEnum;

namespace MyMessenger.RUI.VueModele;

public sealed partial class AssistantDiffusionCenterDC : AssistantBaseDC<EnumEtapeAssistantDiffusionCenter>,
    IServiceExpeditionCallBack
{
    public override IEnumerable<EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>> GetEnumerable()
    {
        // The flag only picks which step fills slot 1; both branches use number 1, so there are
        // three steps either way.
        if (_isDiffusionOuPublicationDoc)
        {
            yield return new EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>(1,
                EnumEtapeAssistantDiffusionCenter.ConfigurationDiffusion, _ => AppTranslate.ConfigurationDiffusion, this);
        }
        else
        {
            yield return new EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>(1,
                EnumEtapeAssistantDiffusionCenter.SelectionDiffusionModified, _ => TranslateConst.SelectionDestinataire, this);
        }

        // Steps 2 and 3 are the same in both cases and always follow the first step.
        yield return new EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>(2,
            EnumEtapeAssistantDiffusionCenter.ConfigurationFichier, _ => TranslateConst.ConfigurationFichier, this);
        yield return new EtapeAssistantVM<EnumEtapeAssistantDiffusionCenter>(3,
            EnumEtapeAssistantDiffusionCenter.UploadEtFin, _ => TranslateConst.UploadEtResultat, this);
    }
}
