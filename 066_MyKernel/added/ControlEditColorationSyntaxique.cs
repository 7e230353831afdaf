using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// The formula editor: a text editor that shows and edits the Formule of the IFormuleModifierDC
    /// it is given as DataContext, takes the insertions that the view model asks for and hands the
    /// loss of focus on to it.
    /// </summary>
    public class ControlEditColorationSyntaxique : ContentControl
    {
        private readonly TextEditor editeur = new TextEditor();
        private IFormuleModifierDC formule;

        public ControlEditColorationSyntaxique()
        {
            Content = editeur;
            DataContextChanged += (s, e) => Lier(e.NewValue as IFormuleModifierDC);
            editeur.TextArea.TextChanged += (s, e) =>
            {
                if (formule != null && formule.Formule != editeur.Text)
                    formule.Formule = editeur.Text;
            };
            LostFocus += (s, e) => formule?.FocusPerdu();
        }

        public TextEditor GetEditor() => editeur;

        private void Lier(IFormuleModifierDC nouvelle)
        {
            if (formule != null)
            {
                formule.MajFormuleRequested -= OnMajFormuleRequested;
                formule.InsertionDansFormule -= OnInsertionDansFormule;
            }
            formule = nouvelle;
            if (formule == null)
                return;
            formule.MajFormuleRequested += OnMajFormuleRequested;
            formule.InsertionDansFormule += OnInsertionDansFormule;
            editeur.Text = formule.Formule ?? string.Empty;
            editeur.TextArea.Caret.Offset = formule.PositionSelectionInitiale;
        }

        private void OnMajFormuleRequested(object sender, GalroVik.FW.Events.EventArgs<string> e)
        {
            if (editeur.Text != (e.Propriete ?? string.Empty))
                editeur.Text = e.Propriete ?? string.Empty;
        }

        private void OnInsertionDansFormule(object sender, InsertionDansFormuleEventArgs e)
        {
            int position = editeur.TextArea.Caret.Offset;
            editeur.Document.Replace(position, 0, e.GetTexte());
            editeur.TextArea.Caret.Offset = position + e.GetPosition();
            editeur.TextArea.Focus();
        }
    }
}
