using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// Broken while an obsolete field or model has been made invisible.
/// </summary>
public sealed class RegleElementObsoleteInvisible : RegleBase
{
    private readonly IElementObsolete _Element;

    public RegleElementObsoleteInvisible(IElementObsolete element)
    {
        _Element = element;
    }

    protected override void InternalVerifier()
    {
        IsRespected = !_Element.Obsolescence.IsObsolete || _Element.IsVisible;
        Description = IsRespected ? string.Empty : _Element is Modele ? Traduction.rs_ModeleObsoleteRenduInvisible : Traduction.rs_ChampObsoleteRenduInvisible;
    }
}
