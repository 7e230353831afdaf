/*
 * Two small types: a command whose label is a resource string looked up by a numeric key and whose
 * invocation does nothing, and the view model for the no-sort option, which only hands its
 * TriAucun to TriBaseVM.
 */
#region

using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

#endregion

internal sealed class DefaultLabelItem : CommandBase
{
    #region Constructeurs

    internal DefaultLabelItem() : base(ResourceStrings.GetString(-1113803877))
    {
    }

    #endregion

    /// <summary>
    /// The command only names itself: it runs nothing.
    /// </summary>
    protected override System.Threading.Tasks.Task Appliquer(System.CommandLine.Invocation.InvocationContext context) => System.Threading.Tasks.Task.CompletedTask;
}

internal sealed class AucunTriVM : TriBaseVM<TriAucun>
{
    #region Constructeurs

    internal AucunTriVM(TriAucun tri) : base(tri)
    {
    }

    #endregion
}
