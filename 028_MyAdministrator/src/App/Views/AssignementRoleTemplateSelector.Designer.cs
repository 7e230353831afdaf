namespace App.Views
{
    using MyAdministrator.RUI.VueModele;
    using GalroVik.RUI.Composant;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Sélecteur de modèle des cellules de l'assignation des rôles
    /// </summary>
    internal sealed class AssignementRoleTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateChampBase;

        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateModele;

        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateDossierPublied;

        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateProgrammationETL;

        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateDiffusion;
        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateProduit;

        /// <summary>
        /// Condition de style
        /// </summary>
        private System.Windows.DataTemplate templateFonctionnalite;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="AssignementRoleTemplateSelector"/>.
        /// </summary>
        public AssignementRoleTemplateSelector()
        {

        }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateChampBase { private get { return this.templateChampBase; } set { this.templateChampBase = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateModele { private get { return this.templateModele; } set { this.templateModele = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateDossierPublied { private get { return this.templateDossierPublied; } set { this.templateDossierPublied = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateProgrammationETL { private get { return this.templateProgrammationETL; } set { this.templateProgrammationETL = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateDiffusion { private get { return this.templateDiffusion; } set { this.templateDiffusion = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateProduit { private get { return this.templateProduit; } set { this.templateProduit = value; } }

        /// <summary>
        /// Condition de style
        /// </summary>
        internal System.Windows.DataTemplate TemplateFonctionnalite { private get { return this.templateFonctionnalite; } set { this.templateFonctionnalite = value; } }

        /// <summary>Sélectionne le modèle de la cellule selon le type de la ligne</summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DevExpress.Xpf.Grid.EditGridCellData dataGridCell = item as DevExpress.Xpf.Grid.EditGridCellData;
            if (dataGridCell != null)
            {
                System.Windows.DataTemplate template;
                object dataGridCellrowDataContext = dataGridCell.Row;
                if (dataGridCellrowDataContext is iq)
                {
                    template = this.TemplateChampBase;
                }
                else if (dataGridCellrowDataContext is ModeleAutorisationVM)
                {
                    template = this.TemplateModele;
                }
                else if (dataGridCellrowDataContext is fr)
                {
                    template = this.TemplateDossierPublied;
                }
                else if (dataGridCellrowDataContext is al)
                {
                    template = this.TemplateProgrammationETL;
                }
                else if (dataGridCellrowDataContext is DiffusionAuthorisationVM)
                {
                    template = this.TemplateDiffusion;
                }
                else if (dataGridCellrowDataContext is ProduitAutorisationVM)
                {
                    template = this.TemplateProduit;
                }
                else if (dataGridCellrowDataContext is bp)
                {
                    template = this.TemplateFonctionnalite;
                }
                else
                {
                    template = null;
                }
                return template;
            }

            return null;
        }
    }
}
