using System.Windows;

namespace App.Views;

internal sealed partial class FileDropWindow
{
    /// <summary>
    /// The file dropped on the zone or on a button becomes the import's file; DragOver has let
    /// through only a single file of the expected extension.
    /// </summary>
    private void DropZone_Drop(object sender, DragEventArgs e)
    {
        if (this.isDragHighlighted)
        {
            this.DropZone_DragLeave(sender, e);
        }

        if (e.Data.GetData(DataFormats.FileDrop, true) is string[] fichiers && fichiers.Length == 1)
        {
            this.viewModel.CheminFichier = fichiers[0];
        }
    }
}
