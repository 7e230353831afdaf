/*
 * A ListBox whose item containers are ListBoxItemFormat instances, each wired by bindings to its
 * item's view model when the container is created. Selection, row, column and the two spans are
 * bound two-way to the item. The same row, column and span values are also copied one-way into the
 * Grid attached properties, which only take effect when the items panel is a Grid. A mouse release
 * outside every container clears the selection. The static constructor registers IsTableauCroise
 * with a default of true and gives the control its own default style key.
 */
namespace App.Views
{
    using global::MyBuilder.RUI.VueModele;
    using global::GalroVik.RUI.Vue.Helpers;
    using static global::GalroVik.RUI.Vue.Resources.Converters;
    using MyKernel.RUI.VueModele;
    using System;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using MyBuilder.RUI.Vue.Composants;
    using MyCore.FW.Helper;

    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(ListBoxItemFormat))]
    internal class CrossTableListBox : ListBox
    {
        static CrossTableListBox()
        {
            // The property name is read from the lambda, so renaming IsTableauCroise keeps the
            // registered name in step with the CLR wrapper.
            Expression<Func<CrossTableListBox, bool>> epr = _ => _.IsTableauCroise;
            var nomMembreIsTableauCroise = ReflexionHelper<CrossTableListBox>.GetNomMembreSansAjout(epr);
            // The readonly static field can only be set here or in an initializer, and the name
            // lookup above must run first.
            IsTableauCroiseProperty = DependencyProperty.Register(nomMembreIsTableauCroise
                , typeof(bool), typeof(CrossTableListBox), new UIPropertyMetadata(true));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CrossTableListBox), new FrameworkPropertyMetadata(typeof(CrossTableListBox)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var item = new ListBoxItemFormat();
            // No Source is set, so each path resolves against the container's DataContext, which
            // the ListBox sets to the item; items must expose these member names.
            item.SetBinding(ListBoxItem.IsSelectedProperty, new Binding(ProprieteSelectedBase.IsSelectedName)
            {
                Mode = BindingMode.TwoWay
            });
            item.SetBinding(ListBoxItemFormat.LigneProperty, new Binding(FormatVM.LigneName)
            {
                Mode = BindingMode.TwoWay
            });
            item.SetBinding(ListBoxItemFormat.ColonneProperty, new Binding(FormatVM.ColonneName)
            {
                Mode = BindingMode.TwoWay
            });
            item.SetBinding(ListBoxItemFormat.EtendueColonneProperty, new Binding(FormatVM.EtendueColonneName)
            {
                Mode = BindingMode.TwoWay
            });
            item.SetBinding(ListBoxItemFormat.EtendueLigneProperty, new Binding(FormatVM.EtendueLigneName)
            {
                Mode = BindingMode.TwoWay
            });
            // One-way only: the container's visibility follows the item's flag through the
            // converter and never writes back.
            item.SetBinding(ListBoxItem.VisibilityProperty, new Binding(ProprieteSelectedBase.IsVisibleName)
            {
                Mode = BindingMode.OneWay,
                Converter = ConverterBoolToVisibility
            });
            // The value already bound two-way to Ligne is mirrored here so the Grid places the
            // container in that row.
            item.SetBinding(Grid.RowProperty, new Binding(FormatVM.LigneName)
            {
                Mode = BindingMode.OneWay
            });
            item.SetBinding(Grid.ColumnProperty, new Binding(FormatVM.ColonneName)
            {
                Mode = BindingMode.OneWay
            });
            item.SetBinding(Grid.ColumnSpanProperty, new Binding(FormatVM.EtendueColonneName)
            {
                Mode = BindingMode.OneWay
            });
            item.SetBinding(Grid.RowSpanProperty, new Binding(FormatVM.EtendueLigneName)
            {
                Mode = BindingMode.OneWay
            });

            return item;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Base handling runs first so normal ListBox mouse behaviour is kept before the
            // selection is possibly cleared.
            base.OnMouseUp(e);

            // The walk starts at the element actually clicked; a click on empty background finds
            // no ListBoxItemFormat ancestor and clears all selections.
            if (e.OriginalSource is DependencyObject source && ControlHelper.FindAncestor<ListBoxItemFormat>(source) == null)
            {
                this.UnselectAll();
            }
        }

        public bool IsTableauCroise
        {
            get => (bool)GetValue(IsTableauCroiseProperty);
            set => SetValue(IsTableauCroiseProperty, value);
        }

        public static readonly DependencyProperty IsTableauCroiseProperty;
    }
}
