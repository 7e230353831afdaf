internal sealed partial class ReportZoomVM
{
    private bool _IsFerme;

    /// <summary>
    /// The zoom's rows stop being read once its window is closed.
    /// </summary>
    private bool IsAnnulationEnCours() => _IsFerme;

    public override void OnFermer()
    {
        _IsFerme = true;
        base.OnFermer();
    }
}
