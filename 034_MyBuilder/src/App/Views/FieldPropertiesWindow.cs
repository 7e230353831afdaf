/*
 * Field property dialog over a ChampPropertiesVM whose title carries the field's Nom. It keeps
 * keyboard focus on valueTextBox: once when the content is first rendered, and again each time the
 * box becomes enabled. The render handler removes itself after its first run, and the enabled
 * handler is detached when the window closes.
 */
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour FieldPropertiesWindow.xaml
    /// </summary>
    internal sealed partial class FieldPropertiesWindow : MyWindow
    {
        internal FieldPropertiesWindow(ChampPropertiesVM dataContext)
        {
            InitializeComponent();
            this.DataContext = dataContext;

            this.ContentRendered += this.FenetreEnteteSection_ContentRendered;
            this.valueTextBox.IsEnabledChanged += this.TbLibelleSectionSiVide_IsEnabledChanged;
            
            this.Title = string.Format(Traduction.rs_ProprieteDuChamp, dataContext.Nom);
        }

        public override string NomUniquePourSizeForm
        {
            get { return "ProprieteReport"; }
        }

        private void TbLibelleSectionSiVide_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to enabled moves focus; a change to disabled leaves focus where it is.
            if (e.NewValue is bool v && v)
            {
                FocusHelper.MyFocus(this.valueTextBox);
            }
        }

        private void FenetreEnteteSection_ContentRendered(object sender, EventArgs e)
        {
            FocusHelper.MyFocus(this.valueTextBox);
            // Unsubscribing here means later renderings never take the focus back.
            this.ContentRendered -= this.FenetreEnteteSection_ContentRendered;
        }

        protected override void OnClosing(object sender, CancelEventArgs e)
        {
            base.OnClosing(sender, e);
            // Detached after the base closing logic, so the box no longer reacts to enabled
            // changes once the window closes.
            this.valueTextBox.IsEnabledChanged -= this.TbLibelleSectionSiVide_IsEnabledChanged;
        }
    }
}
