using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using MyBuilder.Engine.Client.ExportPourOffice;
using MyBuilder.RUI.VueModele;

internal sealed partial class WordShapesVM
{
    /// <summary>
    /// The document's reports are refreshed from the workbooks that they come from, then the window closes.
    /// </summary>
    private async void MettreAJourLien()
    {
        var retour = await MajPourOffice.MiseAJourWord(true, null, (tableur, liens, contentRendered) => Task.CompletedTask);
        if (!retour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        Fermer();
    }

    /// <summary>
    /// The refresh needs every workbook that the shapes come from.
    /// </summary>
    private bool CanFermer() => Shapes.OfType<ShapeWordVM>().All(shape => shape.RegleClasseurSourceExiste.IsRespected);

    private void Fermer() => WindowManager.CloseWindow(this, false, true);
}
