namespace MyBuilder.RUI.VueModele;

public partial class ReportVM
{
    /// <summary>Closes the folder and model drop-downs (the designer window lost the focus or is closed).</summary>
    public void FermerPopup()
    {
        IsComboDossiersOpen = false;
        IsComboModelesOpen = false;
    }
}
