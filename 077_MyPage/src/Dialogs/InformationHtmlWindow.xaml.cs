/*
 * Dialog for editing a tab's HTML information. The editor is filled from the tab on opening, OK
 * copies the editor's HTML back into the tab and closes, and Cancel closes leaving the tab
 * unchanged.
 */
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyPage.RUI.VueModele;
using System.Windows.Input;

namespace Dialogs
{
    internal sealed partial class InformationHtmlWindow : FormVM
    {
        private readonly OngletVM _onglet;
        private ICommand? _okCommand;
        private ICommand? _annulerCommand;

        internal InformationHtmlWindow(OngletVM onglet)
        {
            this.InitializeComponent();
            this._onglet = onglet;
            this.SetHtml(onglet.InformationHtml);
        }

        public override string NomUniquePourSizeForm => $"{this.GetType().FullName}";

        private string GetHtml()
        {
            return this.editeurHtml.HtmlEditor.HtmlText;
        }

        private void SetHtml(string html)
        {
            this.editeurHtml.HtmlEditor.HtmlText = html;
            this.editeurHtml.InitDefaultFontProperties();
        }

        /// <summary>
        /// The command is created on first read and reused; PeutValider always allows it.
        /// </summary>
        public ICommand OkCommand => this._okCommand ??= new DelegateCommand(this.Valider, this.PeutValider);

        private bool PeutValider()
        {
            return true;
        }

        private void Valider()
        {
            this.Sauvegarder();
            // The tab is written before the window closes, while the editor still holds its text.
            WindowManager.CloseWindow(this, true, true);
        }

        private void Sauvegarder()
        {
            this._onglet.InformationHtml = this.GetHtml();
        }

        public ICommand AnnulerCommand => this._annulerCommand ??= new DelegateCommand(this.Annuler);

        private void Annuler()
        {
            // Cancel passes false where OK passes true as the second argument.
            WindowManager.CloseWindow(this, false, true);
        }
    }
}
