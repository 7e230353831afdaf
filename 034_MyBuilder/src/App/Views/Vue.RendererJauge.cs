/*
 * Edits a gauge made of ordered thresholds (TrancheVM) taken from a JaugeDC data context, drawn on
 * TrackGrid. Each change to the threshold collection resets the gauge Minimum and Maximum around
 * the first and last values. It then rebuilds the children in a fixed order: a grey end border,
 * one colour button per gap between consecutive thresholds, a second grey border, then one slider
 * per threshold. Every layout pass repositions the buttons and borders by margins proportional to
 * their values across the range. Slider moves clamp each threshold between its neighbours, and the
 * end sliders can widen or narrow the range. Undo values are committed on each clamped move and
 * when a thumb loses mouse capture.
 */
namespace App.Views
{
    using MyBuilder.RUI.VueModele;
    using GalroVik.RUI.Vue.Resources;
    using static MyKernel.RUI.Vue.Resources.Converters;
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using MyCore.FW.Helper;
    using MyKernel.RUI.Vue.UserControls;

    internal partial class RangeGaugeControl
    {
        /// <summary>
        /// Re-entrancy guard: setting slider1.Value or the gauge bounds inside Slider_ValueChanged
        /// raises ValueChanged again, and the nested call returns at once while this is true.
        /// </summary>
        private bool _slider1IsChanging;

        private JaugeDC _jaugeDC;

        private TrancheCollectionVM _items;

        public RangeGaugeControl()
        {
            this.InitializeComponent();

            this.LayoutUpdated += this.RendererAxeT_LayoutUpdated;
            this.DataContextChanged += this.RendererAxeT_DataContextChanged;
        }

        private void RendererAxeT_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._jaugeDC = this.DataContext as JaugeDC;

            if (this._jaugeDC != null)
            {
                // met a jour l'affichage si les items changent de nombre
                this._items = this._jaugeDC.GetItems();
                this._items.CollectionChanged += this.JaugeDc_CollectionChanged;
                // Called once directly, with null arguments that the handler never reads, so the
                // children are built for the new data context right away.
                this.JaugeDc_CollectionChanged(this, null);
            }
        }

        private void RendererAxeT_LayoutUpdated(object sender, EventArgs e)
        {
            if (this._jaugeDC != null)
            {
                // LayoutUpdated fires after each layout pass, so margins follow width changes of
                // TrackGrid.
                this.Redraw();                
            }
        }

        private void Redraw()
        {
            // OfType keeps the order in which children were added, so index i here is the button
            // for the gap between items i and i+1.
            var effectif = this.TrackGrid.Children.OfType<UserControlBoutonColorPicker>().ToList();

            if (this._items == null)
            {
                return;
            }

            var nbEffectif = effectif.Count();

            // One button per gap is expected; any other count skips positioning for this pass.
            if (nbEffectif != this._items.Count - 1)
            {
                return;
            }

            for (var i = 0; i < nbEffectif; i++)
            {
                var boutonColorPicke = effectif[i];
                var value = this._items[i].ValeurEnCours;
                var value2 = this._items[i + 1].ValeurEnCours;

                // The left margin is the value's offset across the range and the right margin is
                // the space after value2. With width 200, range 0..100, values 25 and 75, left is
                // 50 and right is 200 - 150 = 50.
                var left = (this.TrackGrid.ActualWidth * (value - this._jaugeDC.Minimum)) / (this._jaugeDC.Maximum - this._jaugeDC.Minimum); ;
                var right = (this.TrackGrid.ActualWidth * (value2 - this._jaugeDC.Minimum)) / (this._jaugeDC.Maximum - this._jaugeDC.Minimum);
                right = this.TrackGrid.ActualWidth - right;
                boutonColorPicke.Margin = new Thickness(left, 0, right, 0);
            }

            // Only two borders are ever added: index 0 covers Minimum up to the first threshold,
            // and index 1 covers the last threshold up to Maximum.
            var borders = this.TrackGrid.Children.OfType<Border>().ToList();

            for (var i = 0; i < borders.Count; i++)
            {
                var border = borders[i];
                int value = 0, value2 = 0;

                if (i == 0)
                {
                    value = this._jaugeDC.Minimum;
                    value2 = this._items.First().ValeurEnCours;
                }
                else if (i == 1)
                {

                    value = this._items.Last().ValeurEnCours;
                    value2 = this._jaugeDC.Maximum;
                }

                var left = (this.TrackGrid.ActualWidth * (value - this._jaugeDC.Minimum)) / (this._jaugeDC.Maximum - this._jaugeDC.Minimum);
                var right = (this.TrackGrid.ActualWidth * (value2 - this._jaugeDC.Minimum)) / (this._jaugeDC.Maximum - this._jaugeDC.Minimum);
                right = this.TrackGrid.ActualWidth - right;
                border.Margin = new Thickness(left, 0, right, 0);
            }
        }

        /// <summary>
        /// The slider's Value and ToolTip follow the threshold at index i. Its Minimum and Maximum
        /// are bound two-way to the gauge with an explicit Source, since the slider's own
        /// DataContext is the threshold.
        /// </summary>
        private void AddSlider(int i)
        {
            var slider = new Slider
            {
                DataContext = this._items[i]
            };
            var binding = new Binding
            {
              Source = this.DataContext,
              Path = new PropertyPath(JaugeDC.MinimumPropertyName),
              Mode = BindingMode.TwoWay
            };
            slider.SetBinding(Slider.MinimumProperty, binding);

            var binding2 = new Binding
            {
                Source = this.DataContext,
                Path = new PropertyPath(JaugeDC.MaximumPropertyName),
                Mode = BindingMode.TwoWay
            };
            slider.SetBinding(Slider.MaximumProperty, binding2);

            var bindingAs = new Binding
            {
                Path = new PropertyPath(TrancheVM.ValeurEnCoursPropertyName),
                Mode = BindingMode.TwoWay,
            };
            slider.SetBinding(Slider.ValueProperty, bindingAs);
            slider.SetBinding(FrameworkElement.ToolTipProperty, bindingAs);

            slider.TickFrequency = 1;

            slider.ValueChanged += this.Slider_ValueChanged;
            slider.Style = this.FindResource("SliderJauge") as Style;
            slider.VerticalAlignment = VerticalAlignment.Center;
            slider.Margin = new Thickness(-5, 0, -5, 0);
            this.TrackGrid.Children.Add(slider);
        }

        /// <summary>
        /// Plain grey border used as an end segment, 20 smaller than the grid height.
        /// </summary>
        private void AddBoutonGradient()
        {
            var bouton = new Border
            {
                Height = this.TrackGrid.Height - 20,
                Background = Couleurs.GrisBA
            };

            this.TrackGrid.Children.Add(bouton);
        }

        /// <summary>
        /// Colour button for the gap starting at threshold i; its colour is bound two-way, through
        /// a converter, to the threshold's CouleurUndoRedo.
        /// </summary>
        private void AddBoutonGradient(int i)
        {
            var bouton = new UserControlBoutonColorPicker {DataContext = this._items[i], Height = this.TrackGrid.Height - 20 };
            var binding = new Binding(TrancheVM.CouleurUndoRedoPropertyName)
            {
                Converter = ConverterMediaDrawingColor,
                Mode = BindingMode.TwoWay
            };
            bouton.SetBinding(UserControlBoutonColorPicker.SelectedColorProperty, binding);
            bouton.BorderBrush = Couleurs.GrisBA;
            bouton.BorderThickness = new Thickness(0,1,0,1);
            bouton.PickerVerticalOffset = 21;
            bouton.IsSimpleBouton = true;
            this.TrackGrid.Children.Add(bouton);

        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // déplace un slider d'un point p
            var slider1 = (Slider)sender;

            // Works on the threshold bound to the slider that raised the event.
            var item = slider1.DataContext as TrancheVM;
            if (item == null)
            {
                return;
            }

            // The index decides which neighbours or gauge bounds limit this slider.
            var i = this._items.IndexOf(item);

            if (i == -1)
            {
                return;
            }

            if (this._slider1IsChanging)
            {
                return;
            }

            this._slider1IsChanging = true;
            int borneMinSlider;
            int borneMaxSlider;

            // bloquer les slider à certaines valeurs
            if (i == 0)
            {
                borneMinSlider = this._jaugeDC.Minimum;
                // The first slider is capped one below the next threshold. With a next value of
                // 40, a move to 42 is set back to 39 and stored, and the range is not adjusted.
                borneMaxSlider = this._items[i + 1].ValeurEnCours;

                // le sliders dépasse le maximum
                if (e.NewValue >= borneMaxSlider)
                {
                    slider1.Value = borneMaxSlider - 1;
                    item.ValeurUndoRedo = (int)slider1.Value;
                    this._slider1IsChanging = false;
                    return;
                }
            }
            else if (i == this._items.Count - 1)
            {
                borneMinSlider = this._items[i - 1].ValeurEnCours;
                borneMaxSlider = this._jaugeDC.Maximum;

                // le sliders dépasse le minimum
                if (e.NewValue <= borneMinSlider)
                {
                    slider1.Value = borneMinSlider + 1;
                    item.ValeurUndoRedo = (int)slider1.Value;
                    this._slider1IsChanging = false;
                    return;
                }
            }
            else
            {
                // Middle sliders are clamped on both sides and always return here, so only the end
                // sliders can change the gauge range.
                borneMinSlider = this._items[i - 1].ValeurEnCours;
                borneMaxSlider = this._items[i + 1].ValeurEnCours;

                // le sliders dépasse le maximum
                if (e.NewValue >= borneMaxSlider)
                {
                    slider1.Value = borneMaxSlider - 1;
                }

                // le sliders dépasse le minimum
                if (e.NewValue <= borneMinSlider)
                {
                    slider1.Value = borneMinSlider + 1;
                }

                item.ValeurUndoRedo = (int)slider1.Value;

                this._slider1IsChanging = false;
                return;
            }

            // Thresholds are integer percentages of the range: with 0..100, borneMax is 2 and
            // borneMin is 10. With a range below 50, borneMax is 0.
            var borneMax = 2 * (this._jaugeDC.Maximum - this._jaugeDC.Minimum) / 100;
            var borneMin = 10 * (this._jaugeDC.Maximum - this._jaugeDC.Minimum) / 100;
            var valueChange = (int)Math.Abs(e.NewValue - e.OldValue);

            if (i == 0)
            {
                // The first slider moving within borneMax of Minimum lowers Minimum by the step
                // size, down to no further once Minimum reaches -999. With range 0..100, a move
                // from 3 to 1 gives 1 <= 2, so Minimum becomes -2. The else branch raises Minimum
                // when the slider is at least 12% away and Minimum plus 10% stays below the next
                // threshold.
                if (this._jaugeDC.Minimum > -999 && e.NewValue <= this._jaugeDC.Minimum + borneMax)
                {                    
                    this._jaugeDC.Minimum -= valueChange;
                }
                else if (Math.Abs(this._jaugeDC.Minimum - e.NewValue) >= borneMin + borneMax && this._jaugeDC.Minimum + borneMin < borneMaxSlider)
                {                    
                    this._jaugeDC.Minimum += valueChange;
                }                
            }
            else if (i == this._items.Count - 1)
            {
                // Mirror of the first-slider rule at the top: the range grows near Maximum while
                // Maximum is at most 999, and shrinks when the slider is far below it.
                if (this._jaugeDC.Maximum <= 999 && e.NewValue >= this._jaugeDC.Maximum - borneMax)
                {
                    this._jaugeDC.Maximum += valueChange;
                }
                else if (this._jaugeDC.Maximum - e.NewValue >= borneMin + borneMax && this._jaugeDC.Maximum - borneMin > borneMinSlider)
                {
                    this._jaugeDC.Maximum -= valueChange;
                }                
            }

            this._slider1IsChanging = false;
        }

        private void JaugeDc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // First and Last throw on an empty collection, so at least one threshold is required.
            // Bounds are set 10 outside the extreme values.
            this._jaugeDC.Minimum = this._items.First().ValeurEnCours - 10;
            this._jaugeDC.Maximum = this._items.Last().ValeurEnCours + 10;

            // Rebuild order matters: Redraw relies on the sequence of buttons and borders produced
            // here.
            this.TrackGrid.Children.Clear();
            this.AddBoutonGradient();

            foreach (var item in this._items)
            {
                // Skipping the last item gives one button per gap, so n thresholds give n-1
                // buttons.
                if (!item.Equals(this._items.Last()))
                {
                    this.AddBoutonGradient(this._items.IndexOf(item));
                }
            }

            this.AddBoutonGradient();

            for (var i = 0; i < this._items.Count; i++)
            {
                this.AddSlider(i);
            }
        }

        /// <summary>
        /// Enter moves keyboard focus from the sender to RootControl.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(this.RootControl);
            }
        }

        private void Thumb_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // When a drag ends, the thumb's threshold copies its current value into
            // ValeurUndoRedo, but only if the two differ.
            if ((sender as Thumb) is { DataContext: TrancheVM valeur } && valeur.ValeurUndoRedo != valeur.ValeurEnCours)
            {
                valeur.ValeurUndoRedo = valeur.ValeurEnCours;
            }
        }
    }
}
