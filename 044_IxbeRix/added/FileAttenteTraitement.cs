using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.RUI.Vue.Fenetres;
using IxbeRix.RUI.VueModele;

namespace IxbeRix.RUI.Vue
{
    /// <summary>
    /// Window listing the ETL run queue of a run screen: who started each queued run and its state.
    /// </summary>
    internal sealed class FileAttenteTraitement : MyWindow
    {
        internal FileAttenteTraitement(ExecutionETLDC executionETLDC)
        {
            DataContext = executionETLDC;
            Title = MyTranslation.FW.Traduction.rs_EtlEnAttente;
            var colonnes = new GridView();
            colonnes.Columns.Add(new GridViewColumn { DisplayMemberBinding = new Binding(nameof(JetonFileAttenteVM.LibelleLanceur)) });
            colonnes.Columns.Add(new GridViewColumn { DisplayMemberBinding = new Binding(nameof(JetonFileAttenteVM.LibelleEtat)) });
            var liste = new ListView { View = colonnes };
            liste.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ExecutionETLDC.FileAttente)));
            Content = liste;
        }
    }
}
