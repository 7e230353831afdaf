/*
 * Window that edits a podium field property. It uses the property object as its data context and
 * puts the field's name in its title. It fills the group, filter and subtotal hosts with editors
 * from the supplied factory, calling the factory once for each host so that each host gets its own
 * instance.
 */
namespace App.Views {

    using MyTranslation.FW;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_WFEditPodium.xaml
    /// </summary>
    internal sealed partial class PodiumWindow : GalroVik.RUI.Vue.Fenetres.MyWindow
    {
        public override string NomUniquePourSizeForm => ResourceStrings.diy(-1113805031);

        internal PodiumWindow(MyBuilder.RUI.VueModele.ProprietePodiumDC proprieteChamp, Func<UserControl> creerEditeur)
        {
            InitializeComponent();
            DataContext = proprieteChamp;
            Title = String.Format(Traduction.rs_PodiumSurChamp0, proprieteChamp.GetChampReport().Nom);
            this.GroupContent.Content = creerEditeur();
            this.FilterContent.Content = creerEditeur();
            this.SubtotalContent.Content = creerEditeur();
        }
    }
}
