/*
 * Window for editing translations in a grid bound to a TraductionsEditorVM. Selecting a row opens
 * its second column for editing, and closing the window runs the view model's cancel command. In a
 * cell's text box, Enter commits the text and moves to the next row, while Alt+Enter inserts a
 * tab.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalroVik.RUI.Vue.Fenetres;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyData.BI.Moteur;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ParametragesTableur.xaml
    /// </summary>
    internal sealed partial class TraductionWindow : MyWindow
    {
        internal TraductionWindow(TraductionsEditorVM e)
        {
            InitializeComponent();
            DataContext = e;
        }

        /// <inheritdoc />
        public override string NomUniquePourSizeForm => nameof(TraductionWindow);

        /// <summary>
        /// Gére le fin de l'edition
        /// </summary>
        /// <param name="e"></param>
        /// <param name="n"></param>
        private void ResultsGrid_SelectionChanged(object e, SelectionChangedEventArgs n)
        {
            DataGrid y = (DataGrid)e;
            // Editing is queued on the Dispatcher so it starts after the selection change is done;
            // Columns[1] needs at least two columns.
            if (y.SelectedItem != null)
                _=Dispatcher.InvokeAsync(() => { y.CurrentCell = new DataGridCellInfo(y.SelectedItem, y.Columns[1]); y.BeginEdit(); });
        }

        protected override void CloseClick(object sender, RoutedEventArgs e)
        {
            ((TraductionsEditorVM)DataContext).AnnulerCommand.Execute(default);
        }

        private void TextBox_PreviewKeyDown(object e, KeyEventArgs n)
        {
            TextBox y = (TextBox)e;
  
            if (Keyboard.Modifiers == ModifierKeys.Alt && Keyboard.IsKeyDown(Key.Enter))
            {
                // The start is saved first, so the tab replaces the selection, e.g. "abcd" with
                // "bc" selected becomes "a\td" with the caret at 2.
                int @as = y.SelectionStart;
                if (y.SelectionLength > 0)
                {
                    y.Text = y.Text.Remove(y.SelectionStart, y.SelectionLength);
                }
                y.Text = y.Text.Insert(@as, "\t");
                y.CaretIndex = (@as += 1);
                n.Handled = true;
            }
            else
            {
                if (Keyboard.IsKeyDown(Key.Enter))
                {
                    // Pushes the typed text to the bound property before the row changes.
                    BindingExpression ii = BindingOperations.GetBindingExpression(y, TextBox.TextProperty);
                    ii?.UpdateSource();
                    n.Handled = true;
                    // Moving to the next row raises SelectionChanged, which opens that row for
                    // editing.
                    ++resultsGrid.SelectedIndex;
                }
            }
        }
    }
}
