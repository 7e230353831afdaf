using System.Collections.ObjectModel;
using App.Views;
using Microsoft.Win32;

/// <summary>
/// The import view model's step logic: the file is chosen, the Next command moves on to the
/// preview once a file is selected, and Back returns to the file choice.
/// </summary>
internal abstract partial class ImportViewModel
{
    /// <summary>
    /// The expected columns, shown as the example of the file to import.
    /// </summary>
    protected ObservableCollection<ColumnViewModel> Colonnes
    {
        get => this.importExamples;
        set
        {
            this.importExamples = value;
            OnPropertyChanged(nameof(ExemplesDonneeImport));
        }
    }

    private void AjouterFichierCommandExecute()
    {
        OpenFileDialog dialog = new OpenFileDialog { CheckFileExists = true, Multiselect = false };
        if (dialog.ShowDialog() == true)
        {
            this.CheminFichier = dialog.FileName;
        }
    }

    private bool SuivantCommandCanExecute()
    {
        return this.Etape == ImportMode.SelectionFichier && this.IsFichierSelected;
    }

    private void RetourCommandExecute()
    {
        if (this.Etape == ImportMode.SelectionFichier)
        {
            return;
        }

        this.Etape--;
        this.DonneesImport = null;
        this.CountErreurs = 0;
        this.Erreurs = null;
        this.IsOngletErreursSelected = false;
    }
}
