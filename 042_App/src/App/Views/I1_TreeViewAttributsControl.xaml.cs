using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// Fenêtre de sélection dans un arbre
    /// </summary>
    internal sealed partial class TreeSelectionWindow : MyWindow
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public TreeSelectionWindow(SubstitutionChampVM oModele)
        {
            // The data context is set before InitializeComponent so bindings see the model at
            // load.
            this.DataContext = oModele;
            this.InitializeComponent();
        }

        /// <summary>
        /// Pour conservé la taille dans le fichier Json
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get
            {
                // Key under which this window's size is stored; changing it loses the saved size.
                return "TreeViewAttributsSelectionneControl";
            }
        }

    }
}
