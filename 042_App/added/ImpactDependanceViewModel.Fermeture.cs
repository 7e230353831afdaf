/// <summary>The detail window only shows usage, so closing it is a cancel: nothing is applied.</summary>
internal sealed partial class ImpactDependanceViewModel
{
    private void ActionFermer() => AnnulerExecute();
}
