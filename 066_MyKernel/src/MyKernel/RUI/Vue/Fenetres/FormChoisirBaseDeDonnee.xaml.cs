/*
 * Lets the user pick one database from a supplied sequence. The constructor wraps each
 * BaseDeDonnee in a NommableValeurVM named by its Nom, preselects the first, and then builds the
 * XAML. On first activation the window becomes its own DataContext, so the bindings read
 * BaseDeDonnees and SelectedBaseDeDonnee from this class. The two button handlers close the dialog
 * with DialogResult true or false, and the chosen item stays readable in SelectedBaseDeDonnee
 * afterwards.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormChoisirBaseDeDonnee.xaml
    /// </summary>
    public partial class FormChoisirBaseDeDonnee : FormVM
    {
        private ObservableCollection<NommableValeurVM<BaseDeDonnee>> _baseDeDonnees;
        /// <summary>
        /// Name passed to OnPropertyChanged for BaseDeDonnees, derived from the lambda once per
        /// type rather than on every set.
        /// </summary>
        private static readonly string _propertyNameOfBaseDeDonnees = ReflexionHelper<FormChoisirBaseDeDonnee>.GetNomMembreAvecAjout((FormChoisirBaseDeDonnee e) => e.BaseDeDonnees);
        private NommableValeurVM<BaseDeDonnee> _selectedBaseDeDonnee;
        /// <summary>
        /// Same as above, for SelectedBaseDeDonnee notifications.
        /// </summary>
        private static readonly string _propertyNameOfSelectedBaseDeDonnee = ReflexionHelper<FormChoisirBaseDeDonnee>.GetNomMembreAvecAjout((FormChoisirBaseDeDonnee e) => e.SelectedBaseDeDonnee);

        public FormChoisirBaseDeDonnee(IEnumerable<BaseDeDonnee> baseDeDonnees)
        {
            // Each database gets a selector returning its Nom as the wrapper's name.
            this._baseDeDonnees = new ObservableCollection<NommableValeurVM<BaseDeDonnee>>(from f in baseDeDonnees
                                                                                           select new NommableValeurVM<BaseDeDonnee>(f, (BaseDeDonnee g) => g.Nom));
            // First throws InvalidOperationException on an empty sequence, so callers must pass at
            // least one database. The fields are set directly, before InitializeComponent, so no
            // change notification fires here.
            this._selectedBaseDeDonnee = this._baseDeDonnees.First<NommableValeurVM<BaseDeDonnee>>();
            this.InitializeComponent();
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                return "FormChoisirBaseDeDonnee";
            }
        }

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);
            // Only a null DataContext is replaced, so later activations keep any context already
            // in place.
            if (base.DataContext == null)
            {
                base.DataContext = this;
            }
        }

        private void btnValider(object e2, RoutedEventArgs r2)
        {
            // ShowDialog returns this value to the caller. Cancel below sets false instead.
            base.DialogResult = new bool?(true);
            base.Close();
        }

        private void btnAnnuler(object e1, RoutedEventArgs r1)
        {
            base.DialogResult = new bool?(false);
            base.Close();
        }

        public ObservableCollection<NommableValeurVM<BaseDeDonnee>> BaseDeDonnees
        {
            get
            {
                return this._baseDeDonnees;
            }
            set
            {
                // Replacing the collection does not reset SelectedBaseDeDonnee, which may then
                // point at an item outside the new list.
                this._baseDeDonnees = value;
                base.OnPropertyChanged(FormChoisirBaseDeDonnee._propertyNameOfBaseDeDonnees);
            }
        }

        public NommableValeurVM<BaseDeDonnee> SelectedBaseDeDonnee
        {
            get
            {
                return this._selectedBaseDeDonnee;
            }
            set
            {
                this._selectedBaseDeDonnee = value;
                base.OnPropertyChanged(FormChoisirBaseDeDonnee._propertyNameOfSelectedBaseDeDonnee);
            }
        }
    }
}
