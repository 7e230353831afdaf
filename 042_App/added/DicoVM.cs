using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyData.RUI.VueModele;

namespace App.Views
{
    /// <summary>
    /// The project's data dictionary as its window shows it: one row per stored value, the rows selected in the grid
    /// read anew when a row's selection changes.
    /// </summary>
    internal sealed class DicoVM : GalroVik.RUI.VueModele.VueModeleBaseDC
    {
        internal DicoVM(ProjetDataDC projetDataDC)
        {
            Valeurs = new ObservableCollection<DictionaryValueViewModel>(projetDataDC.ObjetBinded.Dictionnaire.Select(valeur => new DictionaryValueViewModel(this, valeur)));
        }

        public ObservableCollection<DictionaryValueViewModel> Valeurs { get; }

        public IEnumerable<DictionaryValueViewModel> ValeursSelectionnees => Valeurs.Where(valeur => valeur.IsSelected);

        internal void NotifierValeursSelectionnees() => OnPropertyChanged(nameof(ValeursSelectionnees));
    }
}
