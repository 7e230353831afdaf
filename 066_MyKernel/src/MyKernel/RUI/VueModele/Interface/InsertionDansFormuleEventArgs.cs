using System;

namespace MyKernel.RUI.VueModele.Interface
{
    /// <summary>
    /// Carries what to insert into a formula and where the caret goes, for both double-click and
    /// drag-and-drop insertion.
    /// </summary>
    public sealed class InsertionDansFormuleEventArgs : EventArgs
    {
        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        internal InsertionDansFormuleEventArgs(String text, int caretIndex, bool isDoubleClick)
        {
            // The setters are the only writes to text and position, so the values can still be
            // changed after construction within the assembly.
            SetTexte(text);
            SetPosition(caretIndex);
            this.isDoubleClick = isDoubleClick;
        }
        #endregion

        #region Accesseur

        /// <summary>
        /// Texte à insérer.
        /// </summary>
        private string html;

        /// <summary>
        /// Texte à insérer dans la formule
        /// </summary>
        internal string GetTexte()
        {
            return html;
        }

        /// <summary>
        /// Texte à insérer dans la formule
        /// </summary>
        internal void SetTexte(string value)
        {
            html = value;
        }

        /// <summary>
        /// Position du curseur dans le texte à insérer
        /// </summary>
        private int caretIndex;

        /// <summary>
        /// Position du curseur dans le texte à insérer
        /// </summary>
        internal int GetPosition()
        {
            return caretIndex;
        }

        /// <summary>
        /// Position du curseur dans le texte à insérer
        /// </summary>
        internal void SetPosition(int value)
        {
            caretIndex = value;
        }

        /// <summary>
        /// Indique si l'insertion est suite au double click ou a un drag and drop
        /// Dans le cas d'un drag and drop, il est nessessaire de récupérer la position de la souris pour insérer.
        /// Dans le cas d'un double clic, on doit recupérer la position du textBox.
        /// </summary>
        private readonly bool isDoubleClick;

        /// <summary>
        /// Indique si l'insertion est suite au double click ou au drag and drop
        /// Dans le cas d'un drag and drop, il est nessessaire de récupérer la position de la souris pour insérer.
        /// Dans le cas d'un double clic, on doit recupérer la position du textBox.
        /// </summary>
        internal bool IsInline()
        {
            return isDoubleClick;
        }
        #endregion
    }
}
