using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyMessenger.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

internal static class DiffusionExtensions
{
    /// <summary>
    /// A project language as (identifier, name), the identifier being what a diffusion stores.
    /// </summary>
    internal static Tuple<string, string> GetAsTuple(this TraductionLangue langue) => Tuple.Create(langue.Identifiant, langue.Langue);

    internal static string GetLibelle(this EnumEtapeAssistantDiffusionCenter etape) => etape switch
    {
        EnumEtapeAssistantDiffusionCenter.ConfigurationDiffusion => Traduction.rs_ConfigurationDiffusion,
        EnumEtapeAssistantDiffusionCenter.SelectionDiffusionModified => Traduction.rs_SelectionDestinataire,
        EnumEtapeAssistantDiffusionCenter.ConfigurationFichier => Traduction.rs_ConfigurationFichier,
        _ => Traduction.rs_UploadEtResultat
    };
}
