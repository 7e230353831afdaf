/*
 * Window bound to an ImportViewModel, with a drop zone that accepts a single file of one extension
 * and a size that switches between a fixed compact layout and a larger resizable one. DragOver
 * validates the dragged data and highlights the zone. The highlight subscribes its own DragLeave
 * handler, which removes itself, and isDragHighlighted keeps that pairing one-to-one. The expand
 * and collapse buttons resize the window and recentre it on its owner only when it overlapped the
 * owner before resizing. Two DataGrid handlers spread the generated column widths.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MyFile.Data.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Resources;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour FileDropWindow.xaml
/// </summary>
internal sealed partial class FileDropWindow : MyWindow
{
    #region Ctor

    internal FileDropWindow(ImportViewModel p_VMClientVM)
    {
        this.SetCompactSize();

        this.viewModel = p_VMClientVM;
        this.InitializeComponent();
        this.DataContext = p_VMClientVM;
    }
    #endregion

    #region Proprietes/unregister
    private readonly ImportViewModel viewModel;

    /// <summary>
    /// True while the drop zone shows the highlight and DragLeave is subscribed, so repeated
    /// DragOver events do not stack handlers.
    /// </summary>
    private bool isDragHighlighted;

    private static readonly double ExpandedWidth = Valeurs.LargeurMiniRibbonWindows;

    public override string NomUniquePourSizeForm => StringTable.adi(774025458);
    #endregion

    #region Fonction/unregister
    private void DropZone_DragOver(object sender, DragEventArgs e)
    {
        bool isValide = false;
        if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
        {
            string[] fichiers = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (fichiers != null && fichiers.Length == 1)
            {
                // Valid only when exactly one file is dragged and its extension equals the fixed
                // string, ignoring case. Two files, a path with no extension, or another extension
                // all fail.
                isValide = !string.IsNullOrEmpty(PathHelper.GetExtension(fichiers[0])) && PathHelper.GetExtension(fichiers[0]).Equals(StringTable.adi(774025414), System.StringComparison.OrdinalIgnoreCase);
            }
        }

        if (!isValide)
        {
            // A rejected drag shows no-drop and stops routing. A highlight already set stays until
            // DragLeave.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }

        if (!this.isDragHighlighted)
        {
            this.isDragHighlighted = true;
            this.DropZone.DragLeave += this.DropZone_DragLeave;
            this.DropZone.Fill = Couleurs.GrisEB;
        }
    }

    private void DropZone_DragLeave(object sender, DragEventArgs e)
    {
        this.DropZone.DragLeave -= this.DropZone_DragLeave;
        this.DropZone.Fill = Brushes.Transparent;
        this.isDragHighlighted = false;
    }

    private void ExpandButton_Click(object sender, RoutedEventArgs e)
    {
        // Overlap is measured before resizing because the new size changes whether the windows
        // overlap. Only a window that overlapped its owner is recentred.
        bool isChevauche = WindowHelper.IsFenetreChevauche(this, this.Owner);
        this.SetExpandedSize();

        this.AdapterCadreRedimensionnement();

        if (isChevauche)
        {
            WindowHelper.CentrerFenetreParRapportAReference(this, this.Owner);
        }
    }

    private void CollapseButton_Click(object sender, RoutedEventArgs e)
    {
        bool isChevauche = WindowHelper.IsFenetreChevauche(this, this.Owner);
        this.SetCompactSize();

        if (isChevauche)
        {
            WindowHelper.CentrerFenetreParRapportAReference(this, this.Owner);
        }
    }

    private void SetCompactSize()
    {
        this.MinHeight = 550;
        this.MinWidth = 500;

        this.Height = 550;
        this.Width = 500;

        this.ResizeMode = ResizeMode.NoResize;
    }

    private void SetExpandedSize()
    {
        this.ResizeMode = ResizeMode.CanResizeWithGrip;
        this.MinHeight = 600;
        this.MinWidth = 800;

        this.Height = 600;
        // MinWidth is 800, so if ExpandedWidth is smaller the window still lays out at least 800
        // wide.
        this.Width = FileDropWindow.ExpandedWidth;
    }

    private void ColumnsGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
        if (e.PropertyType == typeof(bool))
        {
            e.Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }
    }

    private void ColumnsGrid_AutoGeneratedColumns(object sender, System.EventArgs e)
    {
        DataGrid dataGrid = (DataGrid)sender;

        // Example: three generated columns, none with a header containing the fixed string, each
        // get one star, a third of the width. Five or more columns keep their generated widths,
        // except bool columns.
        if (dataGrid.Columns.Count < 5)
        {
            if (!dataGrid.Columns.Any(c => c.Header != null && c.Header.ToString().Contains(StringTable.adi(774026213), System.StringComparison.OrdinalIgnoreCase)))
            {
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
        }
    }
    #endregion
}
