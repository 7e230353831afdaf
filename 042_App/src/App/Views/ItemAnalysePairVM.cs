/*
 * Holds two analysis item view models as a fixed pair, along with two flags the view binds to. The
 * items are set once in the constructor and never change. Setting either flag stores it and raises
 * a change notification for that flag alone.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele;

namespace App.Views
{
    internal sealed class ItemAnalysePairVM : VueModeleBase
    {
        /// <summary>
        /// The item property names are public so code outside the class can refer to them; the flag
        /// names stay private.
        /// </summary>
        public static readonly string Item1NamePropertyName = ReflexionHelper<ItemAnalysePairVM>.GetNomMembreAvecAjout(x => x.Item1);
        public static readonly string Item2NamePropertyName = ReflexionHelper<ItemAnalysePairVM>.GetNomMembreAvecAjout(x => x.Item2);
        private static readonly string IsSurCheminSelectionPropertyName = ReflexionHelper<ItemAnalysePairVM>.GetNomMembreAvecAjout(x => x.IsSurCheminSelection);
        private static readonly string IsLienAAffichedPropertyName = ReflexionHelper<ItemAnalysePairVM>.GetNomMembreAvecAjout(x => x.IsLienAAffiched);

        private readonly ItemAnalyseBaseVM mItem1;
        private readonly ItemAnalyseBaseVM mItem2;
        private bool mIsSurCheminSelection;
        private bool mIsLienAAffiched;

        /// <summary>
        /// No null check is made, and the pair keeps these two items for its whole life.
        /// </summary>
        internal ItemAnalysePairVM(ItemAnalyseBaseVM item1, ItemAnalyseBaseVM item2)
        {
            mItem1 = item1;
            mItem2 = item2;
        }

        public ItemAnalyseBaseVM Item1 => mItem1;

        public ItemAnalyseBaseVM Item2 => mItem2;

        public bool IsSurCheminSelection
        {
            get { return mIsSurCheminSelection; }
            // The notification is raised on every set, even when the value does not change.
            set
            {
                mIsSurCheminSelection = value;
                OnPropertyChanged(IsSurCheminSelectionPropertyName);
            }
        }

        public bool IsLienAAffiched
        {
            get { return mIsLienAAffiched; }
            // Same pattern as IsSurCheminSelection: store the value, then notify.
            set
            {
                mIsLienAAffiched = value;
                OnPropertyChanged(IsLienAAffichedPropertyName);
            }
        }
    }
}
