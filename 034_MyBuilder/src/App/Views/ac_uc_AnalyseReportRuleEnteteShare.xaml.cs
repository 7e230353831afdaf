/*
 * User control showing three multiple-selection tree views: link, favorites and fields. It exposes
 * each tree through a read-only property. A bindable Command runs, with the control itself as its
 * parameter, when the favorites item becomes selected. Mouse-wheel previews from a scroll area are
 * passed on to ScrollViewerHelper.
 */
namespace App.Views {

    using GalroVik.RUI.Composant;
    using GalroVik.RUI.Helper;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportRuleEnteteShare.xaml
    /// </summary>
    internal sealed partial class FieldSelectionView : UserControl
    {

        private static readonly String CommandPropertyName = ResourceStrings.diy(-1113806535);
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(CommandPropertyName, typeof(ICommand), typeof(FieldSelectionView));


        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        private void OnFavoriteItemSelected(object c, RoutedEventArgs e)
        {
            // Runs only when the handler's sender is FavoriteItem and that item is still selected.
            // Command is null when nothing is bound, hence the check before Execute.
            if (c.Equals(FavoriteItem) && FavoriteItem.IsSelected && Command != null)
            {
                Command.Execute(this);
            }
        }

        private void OnScrollPreviewMouseWheel(object c, MouseWheelEventArgs e)
        {
            ScrollViewerHelper.PropagerPreviewMouseWheel(c, e);
        }


        public MultipleSelectionTreeView TreeViewLiaisonMultiReport => LiaisonTreeView;

        public MultipleSelectionTreeView TreeViewFavoris => FavoritesTreeView;
        public MultipleSelectionTreeView TreeViewChamps => FieldsTreeView;

        /// <summary>
        /// Constructeur
        /// </summary>
        public FieldSelectionView()
        {
            InitializeComponent();
        }
    }
}
