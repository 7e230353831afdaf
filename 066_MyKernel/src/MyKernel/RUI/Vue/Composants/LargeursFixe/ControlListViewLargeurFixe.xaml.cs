/*
 * Wraps an inner list view named listView and forwards three dependency properties to it: the
 * character widths in Largeurs, the text lines in ListeLigne, and whether the lines include a
 * header in IsEnteteInclue. Largeurs and ListeLigne reach the inner view through static change
 * callbacks, so values set by bindings, which call SetValue directly and skip the CLR setters, are
 * forwarded too.
 */
using MyCore.FW.Helper;
using MyCore.FW.Helper.Log;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using MyKernel.RUI.Vue.Resources;

namespace MyKernel.RUI.Vue.Composants.LargeursFixe
{
    public sealed partial class ControlListViewLargeurFixe : UserControl
    {
        private bool isLargeursChanging;

        public ControlListViewLargeurFixe()
        {
            // Must run before any use of listView, since the named element only exists once the
            // XAML content has been loaded.
            this.InitializeComponent();
            // Gives every instance its own empty collection; going through the setter both fires
            // the change callback and hands the collection to listView.
            this.Largeurs = new ObservableCollection<int>();
        }

        public void SetSourceLargeurFixe(List<string> source, bool isHeaderCompris)
        {
            this.listView.SetSourceLargeurFixe(source, isHeaderCompris);
        }

        /// <summary>
        /// Récupère ou définit la collection de largeurs (longueurs des caractères) à passer au composant
        /// </summary>
        public ObservableCollection<int> Largeurs
        {
            get
            {
                return (ObservableCollection<int>)this.GetValue(LargeursProperty);
            }
            set
            {
                this.SetValue(LargeursProperty, value);
                this.listView.Largeurs = value;
            }
        }

        /// <summary>
        /// The isLargeursChanging flag stops re-entry: if assigning listView.Largeurs leads back
        /// here, the nested call does nothing.
        /// </summary>
        private void OnLargeursChanged()
        {
            if (!this.isLargeursChanging)
            {
                this.isLargeursChanging = true;
                this.listView.Largeurs = this.Largeurs;
                this.isLargeursChanging = false;
            }
        }

        public static readonly DependencyProperty LargeursProperty =
                DependencyProperty.Register(ReflexionHelper<ControlListViewLargeurFixe>.GetNomMembreAvecAjout(x => x.Largeurs), typeof(ObservableCollection<int>), typeof(ControlListViewLargeurFixe), new UIPropertyMetadata(null, LargeursChanged));

        /// <summary>
        /// Runs on every value change, including those from bindings; after a setter assignment the
        /// collection therefore reaches listView twice, once here and once in the setter.
        /// </summary>
        public static void LargeursChanged(DependencyObject pObj, DependencyPropertyChangedEventArgs pArgs)
        {
            (pObj as ControlListViewLargeurFixe)?.OnLargeursChanged();
        }

        public ObservableCollection<string> ListeLigne
        {
            get
            {
                return (ObservableCollection<string>)this.GetValue(ListeLigneProperty);
            }
            set
            {
                this.SetValue(ListeLigneProperty, value);
            }
        }

        public static readonly DependencyProperty ListeLigneProperty =
        DependencyProperty.Register(ReflexionHelper<ControlListViewLargeurFixe>.GetNomMembreAvecAjout(x => x.ListeLigne), typeof(ObservableCollection<string>), typeof(ControlListViewLargeurFixe), new UIPropertyMetadata(null, ListeLigneChanged));

        /// <summary>
        /// Sends the new lines together with the current IsEnteteInclue, so setting the header flag
        /// before the lines still applies it.
        /// </summary>
        public static void ListeLigneChanged(DependencyObject pObj, DependencyPropertyChangedEventArgs pArgs)
        {
            if (pObj is ControlListViewLargeurFixe controlListViewLargeurFixe)
            {
                controlListViewLargeurFixe.listView.SetSourceLargeurFixe(controlListViewLargeurFixe.ListeLigne, controlListViewLargeurFixe.IsEnteteInclue);
            }
        }

        public bool IsEnteteInclue
        {
            get
            {
                return (bool)this.GetValue(IsEnteteInclueProperty);
            }
            set
            {
                this.SetValue(IsEnteteInclueProperty, value);
                // Re-sends the lines already shown so the inner view gets the new flag with them;
                // before any lines exist there is nothing to send.
                if (this.ListeLigne != null)
                {
                    this.listView.SetSourceLargeurFixe(this.ListeLigne, value);
                }
            }
        }

        public static readonly DependencyProperty IsEnteteInclueProperty = DependencyProperty.Register(ReflexionHelper<ControlListViewLargeurFixe>.GetNomMembreAvecAjout(x => x.IsEnteteInclue), typeof(bool), typeof(ControlListViewLargeurFixe), new UIPropertyMetadata(false));
    }
}
