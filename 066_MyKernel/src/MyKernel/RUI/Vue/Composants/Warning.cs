/*
 * Displays a validation rule as a templated control, and in WarningConcat merges a collection of
 * rules into a single displayed rule. Warning copies its Regle from the DataContext whenever the
 * DataContext is a RegleBase. WarningConcat takes an ObservableCollection of rules and shows a
 * RegleLambda built on its own Verifier. That rule is checked again when the collection is
 * swapped, when it changes, or when any rule in it raises PropertyChanged.
 */
using MyException.FW.Interface;
using GalroVik.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using System.Collections.Specialized;
using MyKernel.FW.Helper;

namespace MyKernel.RUI.Vue.Composants {
    public class Warning : Control {
        /// <summary>
        /// These name fields are filled in the static constructor, each just before the
        /// registration that uses it.
        /// </summary>
        private static readonly string cRegle;
        public static readonly DependencyProperty RegleProperty;
        private static readonly string cRegleIcone;
        public static readonly DependencyProperty RegleIconeProperty;
        private static readonly string cDimensions;
        public static readonly DependencyProperty DimensionsProperty;
        public Warning() {
            // Lets a RegleBase set as DataContext become the displayed rule without an explicit
            // binding on Regle.
            DataContextChanged += OnDataContextChanged;
        }
        static Warning() {
            cRegle = ReflexionHelper<Warning>.GetNomMembreAvecAjout<RegleBase>(o => o.Regle);
            RegleProperty = DependencyProperty.Register(cRegle, typeof(RegleBase), typeof(Warning));
            cRegleIcone = ReflexionHelper<Warning>.GetNomMembreSansAjout<EnumRegleIcone>(o => o.RegleIcone);
            RegleIconeProperty = DependencyProperty.Register(cRegleIcone, typeof(EnumRegleIcone), typeof(Warning), new UIPropertyMetadata(EnumRegleIcone.Warning));
            cDimensions = ReflexionHelper<Warning>.GetNomMembreSansAjout(o => o.Dimensions);
            // The cast is required: the metadata default must be exactly a double, and a boxed int
            // 0 would make registration throw.
            DimensionsProperty = DependencyProperty.Register(cDimensions, typeof(double), typeof(Warning), new UIPropertyMetadata((double)0));
        }
        public RegleBase Regle {
            get => (RegleBase)GetValue(RegleProperty);
            set => SetValue(RegleProperty, value);
        }
        public EnumRegleIcone RegleIcone {
            get => (EnumRegleIcone)GetValue(RegleIconeProperty);
            set => SetValue(RegleIconeProperty, value);
        }
        public double Dimensions {
            get => (double)GetValue(DimensionsProperty);
            set => SetValue(DimensionsProperty, value);
        }
        /// <summary>
        /// Any other DataContext, including null, leaves Regle unchanged.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            RegleBase r = DataContext as RegleBase;
            if (r != null)
                Regle = r;
        }
    }

    public sealed class WarningConcat : Warning {
        private static readonly string cRegles;
        public static readonly DependencyProperty ReglesProperty;
        /// <summary>
        /// The base constructor has already subscribed Warning's handler, so both handlers run; the
        /// base one ignores collections. Regle is set at construction, so it is never null before a
        /// collection arrives.
        /// </summary>
        public WarningConcat() {
            DataContextChanged += OnDataContextChanged;
            Regle = new RegleLambda(Verifier, EnumRegleIcone.Warning);
        }
        static WarningConcat() {
            cRegles = ReflexionHelper<WarningConcat>.GetNomMembreAvecAjout<ObservableCollection<RegleBase>>(o => o.Regles);
            ReglesProperty = DependencyProperty.Register(cRegles, typeof(ObservableCollection<RegleBase>), typeof(WarningConcat), new UIPropertyMetadata(null, OnReglePropertyChanged));
        }
        public ObservableCollection<RegleBase> Regles {
            get => (ObservableCollection<RegleBase>)GetValue(ReglesProperty);
            set => SetValue(ReglesProperty, value);
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args) {
            ObservableCollection<RegleBase> textbox = DataContext as ObservableCollection<RegleBase>;
            // Regles is assigned first, and its change callback rechecks the rule and moves the
            // subscriptions. A fresh RegleLambda then replaces Regle.
            if (textbox != null) {
                Regles = textbox;
                Regle = new RegleLambda(Verifier, EnumRegleIcone.Warning);
            }
        }
        private static void OnReglePropertyChanged(DependencyObject w, DependencyPropertyChangedEventArgs args) {
            WarningConcat self = w as WarningConcat;
            if (self != null) {
                // The rule is checked again before the subscriptions move, so the shown state
                // follows the newly assigned collection.
                self.Regle.Verifier();
                NotifyCollectionChangedEventHandler collectionChanged = self.OnReglesCollectionChanged;
                PropertyChangedEventHandler propertyChanged = self.OnRegleItemPropertyChanged;

                // Detaching the old collection and its rules stops them from triggering this
                // control's recheck after they have been replaced.
                if (args.OldValue != null) {
                    ObservableCollection<RegleBase> oldCollection = (ObservableCollection<RegleBase>)args.OldValue;
                    oldCollection.CollectionChanged -= collectionChanged;
                    foreach (RegleBase item in oldCollection) {
                        item.PropertyChanged -= propertyChanged;
                    }
                }

                // Rules already in the new collection get their PropertyChanged hooked here;
                // collection changes trigger only a recheck.
                if (args.NewValue != null) {
                    ObservableCollection<RegleBase> newCollection = (ObservableCollection<RegleBase>)args.NewValue;
                    newCollection.CollectionChanged += collectionChanged;
                    foreach (RegleBase item in newCollection) {
                        item.PropertyChanged += propertyChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Checks the displayed rule again, which runs Verifier and takes its result.
        /// </summary>
        private void OnReglesCollectionChanged(object sender, NotifyCollectionChangedEventArgs arg) => Regle.Verifier();
        /// <summary>
        /// Any property change on any rule triggers a recheck, not only a change to IsRespected.
        /// </summary>
        private void OnRegleItemPropertyChanged(object sender, PropertyChangedEventArgs arg) => Regle.Verifier();
        /// <summary>
        /// Builds the combined result. Any rule that is not respected fails the whole check, and
        /// the message concatenates each failing rule's description. With no rules, or with all rules
        /// respected, it returns OperationReussie.
        /// </summary>
        private RetourAvecErreur Verifier() {
            // ToList evaluates the filter once, so Any and the description list see the same
            // failing rules.
            List<RegleBase> lIncompletes = Regles.Where(i => !i.IsRespected).ToList();
            if (lIncompletes.Any()) {
                // With two failing rules described "A" and "B", the message is
                // EnumerableHelper.Concatener applied to "A" and "B", in collection order.
                string messageIncomplet = EnumerableHelper.Concatener(lIncompletes.Select(i => i.Description));
                return new RetourAvecErreur(false, messageIncomplet);
            } else {
                return RetourAvecErreur.OperationReussie;
            }
        }
    }

}
