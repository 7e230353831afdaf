using MyCore.FW.Helper;
using MyCore.FW.Model.Exception;
using GalroVik.FW.Helper;
using GalroVik.FW.Model.Exception;
using GalroVik.RUI.Assistant;
using GalroVik.RUI.Commande;
using GalroVik.RUI.Dao;
using GalroVik.RUI.Exception;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Framework;
using GalroVik.RUI.Vue.Framework.Dialog;
using GalroVik.RUI.Vue.Framework.Type;
using MyKernel.BI.Binding.Persistance;
using MyKernel.FW.Model;
using MyKernel.FW.Model.Persistance;
using MyKernel.FW.Service.Type;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;
using MyTableur.FW.Controleur;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationExcelCommunEntete.xaml
    /// </summary>
    public sealed partial class UserControlConfigurationExcelCommunEntete : UserControl
    {
        public UserControlConfigurationExcelCommunEntete()
        {
            // The XAML file wires ComboBoxDropDownClosed to ComboBoxDropDown, so the handler must
            // exist before the markup is loaded here.
            InitializeComponent();
        }

        /// <summary>
        /// On force la mise à jour à la fermeture dans le cas ou l'utilisateur renseigne rapidement la combo et valide rapidement sans changer le foucs
        /// si on ne force pas on pert le binding
        /// </summary>
        private void ComboBoxDropDownClosed(object sender, EventArgs e)
        {
            // Reads the binding on Text, not SelectedItem, so only a Text binding is pushed when
            // the list closes.
            BindingExpression oExpression = ((FrameworkElement)sender).GetBindingExpression(ComboBox.TextProperty);
            // No binding or nothing pending means there is nothing to push; UpdateSource on an
            // unchanged value would rewrite the source needlessly.
            if (oExpression != null && oExpression.IsDirty)
            {
                // Pushes the value now instead of waiting for focus to leave, so a quick
                // validation still sees the chosen entry.
                oExpression.UpdateSource();
            }
        }
    }
}
