/*
 * Picker over a drive reached through DriveRUIHelper, whose root path is shown as the access path.
 * By default only a file can be chosen, and each listing runs as a cancellable asynchronous scan.
 */
using System.Linq;
using System.Threading;
using MyFile.Data.Helper;
using MyFile.Data.WebDav;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele;

public sealed class ExplorateurDriveVM : ExplorateurBaseVM
{
    private readonly DriveRUIHelper _DriveRUI;
    private CancellationTokenSource _CancellationTokenSource;

    public ExplorateurDriveVM(DriveRUIHelper driveRUI, EnumTypeFiltre filtre, MyPath path, bool isSeulementSelectionFichier = true) : base(path, filtre, isSeulementSelectionFichier)
    {
        _DriveRUI = driveRUI;
        _Titre = Traduction.rs_Explorateur;
        ListDirectory(path);
    }

    public override string LibelleCheminAcces => _DriveRUI.GetRootPath();

    /// <summary>
    /// Because this is async void, ListDirectory returns at the first await. Starting a scan
    /// cancels the previous one, and a scan whose token was cancelled while it awaited drops its
    /// results, so only the latest folder fills the list.
    /// </summary>
    protected override async void GenererListeFichierAsync(MyPath path)
    {
        _CancellationTokenSource?.Cancel();
        var cancellationTokenSource = new CancellationTokenSource();
        _CancellationTokenSource = cancellationTokenSource;

        var retour = await _DriveRUI.ScannerDossierAsync(path, cancellationTokenSource.Token);
        if (cancellationTokenSource.IsCancellationRequested)
        {
            return;
        }
        if (retour.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return;
        }

        // Entries whose name contains any character invalid in a file name are left out of the
        // list.
        var forbiddenExtensions = PathHelper.GetInvalidFileNameChars().Select(c => c.ToString()).ToList();

        if (retour?.Retour != null)
        {
            foreach (var child in retour.Retour)
            {
                if (!forbiddenExtensions.Any(extension => child.Name.Contains(extension)))
                {
                    ListeFichier.Add(new FichierExplorateurVM(child, Selecteur));
                }
            }
        }

        _CancellationTokenSource = null;
    }
}
