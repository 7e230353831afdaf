/*
 * Steps of the diffusion wizard; their order comes from the wizard, not from this declaration.
 */
using MyCore.FW.Helper;

namespace MyMessenger.RUI.VueModele.MyEnum;

public enum EnumEtapeAssistantDiffusionCenter
{
    ConfigurationDiffusion,
    ConfigurationFichier,
    UploadEtFin,
    SelectionDiffusionModified
}
