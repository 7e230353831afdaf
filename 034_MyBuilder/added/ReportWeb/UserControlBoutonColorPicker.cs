using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// A button filled with the selected colour; a click opens the colour choice below it, and the colour chosen
    /// becomes the selected one. The simple form shows the colour alone, with no text.
    /// </summary>
    public sealed class UserControlBoutonColorPicker : Button
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(UserControlBoutonColorPicker),
            new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UserControlBoutonColorPicker)d).Background = new SolidColorBrush((Color)e.NewValue)));

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        /// <summary>
        /// The distance between the button's top and the colour choice.
        /// </summary>
        public double PickerVerticalOffset { get; set; }

        public bool IsSimpleBouton { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            var couleurs = new ListBox { ItemsSource = typeof(Colors).GetProperties(), DisplayMemberPath = "Name", MaxHeight = 300 };
            var popup = new Popup { Child = couleurs, PlacementTarget = this, Placement = PlacementMode.Relative, VerticalOffset = PickerVerticalOffset, StaysOpen = false, IsOpen = true };
            couleurs.SelectionChanged += (s, e) =>
            {
                SelectedColor = (Color)((System.Reflection.PropertyInfo)couleurs.SelectedItem).GetValue(null);
                popup.IsOpen = false;
            };
        }
    }
}
