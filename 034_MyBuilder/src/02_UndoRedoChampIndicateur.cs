#region

using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

#endregion

/// <summary>
/// Command item whose label comes from the resource table.
/// </summary>
internal sealed class DefaultLabelItem : CommandBase
{
    #region Constructeurs

    internal DefaultLabelItem() : base(ResourceStrings.GetString(-1113803877))
    {
    }

    #endregion
}

internal sealed class AucunTriVM : TriBaseVM<TriAucun>
{
    #region Constructeurs

    internal AucunTriVM(TriAucun tri) : base(tri)
    {
    }

    #endregion
}
