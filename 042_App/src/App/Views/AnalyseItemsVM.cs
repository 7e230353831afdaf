/*
 * A view model that passes every constructor argument except the item sequence on to
 * ModeleAnalyseVM and keeps its own observable list of analysis items. GetItems hands out that
 * single collection instance, so items added or removed through it are the ones any binding to the
 * collection sees.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using MyTranslation.FW;
using MyKernel.BI;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyData.BI;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using System.Runtime.CompilerServices;

namespace App.Views
{
    /// <summary>
    /// Permet la gestion de l'analyse d'impact, traitée à part, du fait qu'on n'analyse pas le modèle entier, pas toutes les fonctionnalités
    /// </summary>
    internal sealed class AnalyseItemsVM : ModeleAnalyseVM
    {
        private readonly ObservableCollection<AnalyseItem> items;

        internal ObservableCollection<AnalyseItem> GetItems()
        {
            return this.items;
        }

        internal AnalyseItemsVM(MyKernel.BI.BI.Classe.Modele modele, IEnumerable<AnalyseItem> analyseItems, int firstCount, int secondCount, bool firstOption, bool secondOption, ProjetDataDC projetData, Action<IElementObsolete> firstObsoleteAction, Action<IElementObsolete> secondObsoleteAction, Action<Func<ItemAnalyseBaseVM>> itemFactoryAction, Action<ItemAnalyseBaseVM> itemAction, Action firstAction, Func<string, ItemAnalyseBaseVM> findItem, Action secondAction, Action thirdAction, Action<ItemAnalyseBaseVM> secondItemAction)
            : base(modele, firstCount, secondCount, firstOption, secondOption, projetData, firstObsoleteAction, secondObsoleteAction, itemFactoryAction, itemAction, firstAction, findItem, secondAction, thirdAction, secondItemAction)
        {
            // The ObservableCollection constructor copies the elements, so later changes to the
            // analyseItems sequence do not reach this list. A null sequence throws
            // ArgumentNullException.
            this.items = new ObservableCollection<AnalyseItem>(analyseItems);
        }
    }
}
