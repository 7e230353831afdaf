/*
 * Builds the text configuration header control's XAML content in its constructor and adds nothing
 * else; unlike the Excel header control, it has no drop-down handler that forces a pending combo
 * box text binding to update its source.
 */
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
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationTexteCommunEntete.xaml
    /// </summary>
    public sealed partial class UserControlConfigurationTexteCommunEntete : UserControl
    {
        public UserControlConfigurationTexteCommunEntete()
        {
            // InitializeComponent creates the named XAML elements and connects their events, so it
            // must run before any code uses them.
            InitializeComponent();
        }
    }
}
