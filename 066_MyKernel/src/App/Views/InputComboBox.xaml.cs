/*
 * Modal selection dialog: the caller passes the values, a function that turns each value into
 * display text, and an optional preselected value. The window binds to itself, so the ComboBox
 * selection in SelectedItem feeds ValeurSelectionnee through a property callback. The result
 * starts as Cancel and changes to Ok only through the Ok button. Callers read GetDialogResult and
 * ValeurSelectionnee after the window closes.
 */
using GalroVik.RUI.Commands;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Fenetres.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalroVik.FW.MyEnum;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour InputComboBox.xaml
    /// </summary>
    internal partial class SelectionBox : GalroVik.RUI.Vue.Fenetres.MyWindow
    {
        private EnumDialogResult dialogResult;

        public SelectionBox(string titre, string label, string msg, int width, Func<object, string> convertToString, object valeurSelectionne, IEnumerable<object> values)
        {
            this.InitializeComponent();
            

            // Cancel is the default, so closing the window without either button reports Cancel.
            this.SetDialogResult(EnumDialogResult.Cancel);
            this.Title = titre;
            this.Width= width;
            if (!string.IsNullOrEmpty(label))
                this.Label.Text = label;
            else
                this.Label.Visibility = Visibility.Collapsed;
            this.InputControl.Content = msg;
            this.ValeurSelectionnee = valeurSelectionne;
            // Each value is wrapped with its display text from convertToString; values must be
            // non-null, because Select enumerates it.
            this.Items = new ObservableCollection<SelectionBoxValeur>( values.Select(o => new MyKernel.RUI.Vue.Fenetres.Dialogs.SelectionBoxValeur(convertToString(o), o)));
            if(this.ValeurSelectionnee!=null)
            {
                // Picks the first item whose value equals the preselection under ==. If none
                // matches, SelectedItem stays null, no change callback fires, and
                // ValeurSelectionnee keeps the value passed in.
                this.SelectedItem = this.Items.FirstOrDefault(s => s.GetValeur() == this.ValeurSelectionnee);
            }
        }

        /// <summary>
        /// Fixed identifier returned for the base class's NomUniquePourSizeForm member.
        /// </summary>
        public override string NomUniquePourSizeForm { get => "9CC8F4F5-402B-4FA3-BFF1-97173DD7F00D"; }

        public EnumDialogResult GetDialogResult()
        {
            return dialogResult;
        }

        private void SetDialogResult(EnumDialogResult dialogResult)
        {
            this.dialogResult = dialogResult;
        }

        public void SetOwner(Window owner)
        {
            this.Owner = owner;
            // Centres on the owner when one is given; with a null owner it falls back to the
            // screen centre.
            this.WindowStartupLocation = this.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }


        #region DependencyProperties
        private static readonly string DepPropValeurSelectionnee = nameof(ValeurSelectionnee);
        public static readonly DependencyProperty ValeurSelectionneeProperty = System.Windows.DependencyProperty.Register(DepPropValeurSelectionnee, typeof(object), typeof(SelectionBox));

        /// <summary>
        /// The setter is private, so only the constructor and the SelectedItem callback change it;
        /// callers read it after the dialog closes.
        /// </summary>
        public object ValeurSelectionnee { get => base.GetValue(ValeurSelectionneeProperty); private  set => base.SetValue(ValeurSelectionneeProperty, value); }

        private static readonly string DepPropSelectedItem = nameof(SelectedItem);
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(DepPropSelectedItem, typeof(SelectionBoxValeur), typeof(SelectionBox), new PropertyMetadata(null, OnSelectedItemPropertyChanged));

        public SelectionBoxValeur SelectedItem { get => (SelectionBoxValeur)base.GetValue(SelectedItemProperty); set => base.SetValue(SelectedItemProperty, value); }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var th = (SelectionBox)d;
            // SelectedItem becoming null, for example when the ComboBox selection is cleared,
            // clears the selected value as well.
            th.ValeurSelectionnee= th.SelectedItem?.GetValeur();
        }

        private static readonly string DepPropItems = nameof(Items);
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(DepPropItems, typeof(ObservableCollection<SelectionBoxValeur>), typeof(SelectionBox));

        public ObservableCollection<SelectionBoxValeur> Items { get => (ObservableCollection<SelectionBoxValeur>)base.GetValue(ItemsProperty); set => base.SetValue(ItemsProperty, value); }


        #endregion


        #region Methods
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activated can fire many times, but the null check means the window sets itself as
            // DataContext only once and never replaces a DataContext the caller assigned.
            if (this.DataContext == null)
                this.DataContext = this;
        }
        #endregion

        #region Events
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetDialogResult(EnumDialogResult.Ok);
            base.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetDialogResult(EnumDialogResult.Cancel);
            base.Close();
        }
        #endregion

    }
}
