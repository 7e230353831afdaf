/*
 * Extends the slider track with an IsSelected flag that is bound two-way to the selection property
 * of its data context. Any mouse button press on the track sets the flag to true, which the
 * binding pushes to the view model.
 */
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.RUI;
using MyKernel.RUI.VueModele;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace MyBuilder.RUI.Vue.Composants
{
    public sealed class MyTrack : Track
    {
        public MyTrack()
        {
            PreviewMouseDown += Slider_PreviewMouseLeftButtonDown;
            // Both events go to overloads that share one name, and the delegate type of each event
            // decides which overload runs.
            DataContextChanged += Slider_PreviewMouseLeftButtonDown;
        }

        #region C#
        static readonly string nmIsSelected = ReflexionHelper<MyTrack>.GetNomMembreAvecAjout(x => x.IsSelected);
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nmIsSelected, typeof(bool), typeof(MyTrack), new UIPropertyMetadata(false));
        private void Slider_PreviewMouseLeftButtonDown(object send, DependencyPropertyChangedEventArgs e)
        {
            // Source is fixed to the DataContext at this moment, so the binding is rebuilt on each
            // DataContextChanged to follow the new context.
            Binding binding = new Binding() { Source = DataContext, Path = new PropertyPath(SelectedBaseVM<Tranche>.IsSelectedName), Mode = BindingMode.TwoWay };
            this.SetBinding(IsSelectedProperty, binding);
        }
        private void Slider_PreviewMouseLeftButtonDown(object send, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }
        static MyTrack()
        {
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion
    }
}
