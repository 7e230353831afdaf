/*
 * Dialog that edits a text and serves as its own view model. The constructor sets the title and
 * the initial Texte. ValiderCommand and AnnulerCommand close the window through WindowManager with
 * result true or false. Texte raises a notification on each set, so bound edits flow into the
 * property and remain readable after closing.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.FW.Vue;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormEditeurDeTexte.xaml
    /// </summary>
    public sealed partial class FormEditeurDeTexte : FormVM
    {
        private string _texte;
        /// <summary>
        /// Name used when notifying changes of Texte, computed once per type.
        /// </summary>
        private static readonly string _propertyNameOfTexte = ReflexionHelper<FormEditeurDeTexte>.GetNomMembreAvecAjout((FormEditeurDeTexte e) => e.Texte);
        private ICommand _validerCommand;
        private ICommand _annulerCommand;

        public FormEditeurDeTexte(string titreFenetre, string texteAEditer)
        {
            this.InitializeComponent();
            // DataContext is set before Texte, so the assignment below already has a binding
            // target listening.
            base.DataContext = this;
            base.Title = titreFenetre;
            this.Texte = texteAEditer;
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                return "FormEditeurDeTexte";
            }
        }

        public string Texte
        {
            get
            {
                return this._texte;
            }
            set
            {
                this._texte = value;
                base.OnPropertyChanged(FormEditeurDeTexte._propertyNameOfTexte);
            }
        }

        public ICommand ValiderCommand
        {
            get
            {
                // Created on the first read and then cached, so every binding gets the same
                // command instance.
                return this._validerCommand ?? (this._validerCommand = new DelegateCommand(new Action(this.Valider)));
            }
        }

        private void Valider()
        {
            // The first true marks acceptance. Annuler passes false there, while the second
            // argument is true in both.
            WindowManager.CloseWindow(this, true, true);
        }

        public ICommand AnnulerCommand
        {
            get
            {
                return this._annulerCommand ?? (this._annulerCommand = new DelegateCommand(new Action(this.Annuler)));
            }
        }

        /// <summary>
        /// Annules this instance.
        /// </summary>
        private void Annuler()
        {
            // Same call as Valider, except the result argument is false.
            WindowManager.CloseWindow(this, false, true);
        }
    }
}
