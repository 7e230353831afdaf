/*
 * Chooses the data template for an item by its view-model type. A UtilisateurVM gets UserTemplate
 * and a UtilisateurGroupeVM gets GroupTemplate. Anything else, null included, gets null.
 */
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using System.Windows;
using System.Windows.Controls;

namespace App.Search
{
    internal sealed class UserTemplateSelector : DataTemplateSelector
    {
        public UserTemplateSelector()
        {
        }

        #region Templates

        /// <summary>
        /// Both templates stay null until assigned; a matching item then also receives null.
        /// </summary>
        private DataTemplate _userTemplate;
        public DataTemplate UserTemplate
        {
            get { return _userTemplate; }
            set { _userTemplate = value; }
        }

        private DataTemplate _groupTemplate;
        public DataTemplate GroupTemplate
        {
            get { return _groupTemplate; }
            set { _groupTemplate = value; }
        }

        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is UtilisateurVM)
            {
                return UserTemplate;
            }
            // Derived types match here too, so a HeritedGroupVM receives GroupTemplate.
            if (item is UtilisateurGroupeVM)
            {
                return GroupTemplate;
            }
            return default;
        }
    }
}
