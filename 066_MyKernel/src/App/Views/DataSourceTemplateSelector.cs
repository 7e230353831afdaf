/*
 * Picks the data template for a file configuration view model from its structure type (Excel, text
 * or web service), using the three templates assigned to its properties, and defers to the base
 * selector for any other item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Classe;

namespace App.Views
{
    internal sealed class DataSourceTemplateSelector : DataTemplateSelector
    {
        #region Constructeurs
        public DataSourceTemplateSelector()
        {
        }

        #endregion

        #region Propriétés

        internal DataTemplate WebServiceTemplate { get; set; }

        internal DataTemplate TexteTemplate { get; set; }

        internal DataTemplate ExcelTemplate { get; set; }

        #endregion

        #region Méthodes Public Override

        /// <summary>
        /// Only ConfigurationFichierBaseVM items get one of the three templates. If the matching
        /// property was never assigned, null is returned and WPF shows no template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ConfigurationFichierBaseVM tri_ConfigurationFichier)
            {
                switch (tri_ConfigurationFichier.TypeStructure)
                {
                    case EnumStructure.Excel:
                        //On utilise le template Excel
                        return ExcelTemplate;

                    case EnumStructure.Texte:
                        //On utilise le template texte
                        return TexteTemplate;

                    case EnumStructure.WebService:
                        //On utilise le template web service
                        return WebServiceTemplate;

                    default:
                        // A structure value outside the three handled cases is treated as an error
                        // rather than falling back to a default template.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Non-configuration items, including null, go to the base DataTemplateSelector.
            return base.SelectTemplate(item, container);
        }
        #endregion
    }
}
