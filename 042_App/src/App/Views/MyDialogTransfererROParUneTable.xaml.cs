/*
 * Dialog that lists the given tables by alias with single selection and preselects the first one.
 * Clicking OK sets DialogResult to true and closes the window.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Table = MyKernel.BI.BI.Classe.Table;

namespace App.Views
{
    internal sealed partial class TableSelectionWindow : FormVM
    {
        private readonly SelecteurUnique<NommableValeurVM<Table>> selecteurTable;
        private MyObservableNommableValeurCollection<Table> tables;

        public TableSelectionWindow(IList<Table> e)
        {
            InitializeComponent();
            // Created before Tables because the collection is built with SelecteurTable.
            selecteurTable = new SelecteurUnique<NommableValeurVM<Table>>(string.Empty);
            Tables = new MyObservableNommableValeurCollection<Table>(e, static e => e.Alias, SelecteurTable);
            // First throws if the list passed in is empty.
            Tables.First().IsSelected = true;
        }

        /// <inheritdoc />
        public override string NomUniquePourSizeForm => nameof(TableSelectionWindow);

        public SelecteurUnique<NommableValeurVM<Table>> SelecteurTable => selecteurTable;

        public MyObservableNommableValeurCollection<Table> Tables
        {
            get => tables;
            // Raises the change notification under the name computed once in TablesPropertyName.
            private set { tables = value; OnPropertyChanged(TablesPropertyName); }
        }

        private static readonly string TablesPropertyName = ReflexionHelper<TableSelectionWindow>.GetNomMembreAvecAjout(static e => e.Tables);

        private void OkButton_Click(object e, RoutedEventArgs n)
        {
            DialogResult = true;
            Close();
        }
    }

}
