namespace MyBuilder.RUI.VueModele;

public sealed partial class ServeurLocalVM
{
    /// <summary>
    /// The server of the saved local sources, as opposed to the one of the open spreadsheet's sources.
    /// </summary>
    public bool EstServeurLocal => !ObjetBinded.IsServerInstanceEnCours;
}
