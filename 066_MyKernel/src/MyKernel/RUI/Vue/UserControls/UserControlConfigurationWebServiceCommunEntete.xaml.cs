/*
 * Keeps a web service parameter's stored value in step with its formula editor. When an editor
 * reports a change, the handler finds the ConfigurationWebServiceVM parameter that owns the
 * editor's FormuleLightDC and copies its formula text into the parameter's bound value.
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
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlConfigurationWebServiceCommunEntete.xaml
    /// </summary>
    public sealed partial class UserControlConfigurationWebServiceCommunEntete : UserControl
    {
        public UserControlConfigurationWebServiceCommunEntete()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs the control's DataContext to be a ConfigurationWebServiceVM and the sender's
        /// DataContext to be a FormuleLightDC; any other type makes a cast throw.
        /// </summary>
        private void EditeurValeurParametreModifie(object sender, RoutedEventArgs e)
        {
            MyKernel.RUI.VueModele.ConfigurationWebServiceVM oDataContext = (MyKernel.RUI.VueModele.ConfigurationWebServiceVM)this.DataContext;
            ControlEditColorationSyntaxique editeur = (ControlEditColorationSyntaxique)sender;
            MyKernel.RUI.VueModele.FormuleLightDC oFormuleDC = (MyKernel.RUI.VueModele.FormuleLightDC)editeur.DataContext;
            // Finds the parameter with ==, and FirstOrDefault keeps only the first match.
            MyKernel.RUI.VueModele.ParametreWebServiceEditionVM oParametreCourant = oDataContext.Parametres.FirstOrDefault(p => p.ValeurDC == oFormuleDC);
            // If no parameter owns this editor's formula, nothing is written back.
            if (oParametreCourant != null)
            {
                // Writes the edited formula text into the bound value and passes the value's
                // existing Langue back in, so only the text changes.
                oParametreCourant.ObjetBinded.Valeur.SetTexteOrigine(oParametreCourant.ValeurDC.Formule, oParametreCourant.ObjetBinded.Valeur.Langue);
            }
        }
    }
}
