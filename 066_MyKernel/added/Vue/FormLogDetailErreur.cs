using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Window listing the row errors of a run log (line, date, time, error) for a launcher or a destination base.
    /// </summary>
    public sealed class FormLogDetailErreur : MyWindow
    {
        public FormLogDetailErreur(EnumTypeLog typeLog, List<LogDetailErreur> erreurs, string source, string detailSource, bool isExportCSVBOM)
        {
            Title = typeLog + " " + source + " " + detailSource;
            var colonnes = new GridView();
            foreach (string propriete in new[] { nameof(LogDetailErreurVM.NombreDeLigne), nameof(LogDetailErreurVM.DateFormatCulture), nameof(LogDetailErreurVM.TimeFormatCulture), nameof(LogDetailErreurVM.Erreur) })
                colonnes.Columns.Add(new GridViewColumn { Header = propriete, DisplayMemberBinding = new Binding(propriete) });
            Content = new ListView { View = colonnes, ItemsSource = erreurs.Select(e => new LogDetailErreurVM(e)).ToList() };
        }
    }
}
