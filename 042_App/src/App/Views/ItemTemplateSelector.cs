/*
 * Picks the data template for an item in an analysis list from the item's runtime type, using four
 * templates that are set as properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    internal sealed class ItemTemplateSelector : DataTemplateSelector
    {
        internal DataTemplate ModelePourChampTemplate { get; set; }

        internal DataTemplate ChampTemplate { get; set; }

        internal DataTemplate ModeleSimpleTemplate { get; set; }

        internal DataTemplate ItemImpactTemplate { get; set; }

        /// <summary>
        /// The tests run in order and the first match wins; an item of any other type falls back to
        /// the base selector, which returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object pItem, DependencyObject pContainer)
        {
            if (pItem is AnalyseItemsVM)
            {
                return ModelePourChampTemplate;
            }
            if (pItem is AnalyseItem)
            {
                return ChampTemplate;
            }
            if (pItem is ModeleAnalyseVM)
            {
                return ModeleSimpleTemplate;
            }
            if (pItem is ImpactedItemVM)
            {
                return ItemImpactTemplate;
            }
            return base.SelectTemplate(pItem, pContainer);
        }
    }
}
