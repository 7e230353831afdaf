/*
 * Picto button that exposes its own picto size and a TranslateX offset derived from the width of a
 * named TextBlock in its template. OnApplyTemplate hooks that text block's SizeChanged and
 * computes the offset once; each later resize of the text recomputes it, so TranslateX stays at
 * minus half the text width minus PictoWidth. If the template has no such text block, nothing is
 * hooked and TranslateX keeps its default.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;

namespace GalroVik.RUI.Composant
{
    public class MyAnimateButtonPicto : ButtonPicto
    {
        public static readonly DependencyProperty PictoHeightProperty;

        public static readonly DependencyProperty PictoWidthProperty;

        public static readonly DependencyProperty TranslateXProperty;

        /// <summary>
        /// Hides the inherited PictoHeight with a separate dependency property of this class that
        /// defaults to 0; this setter writes only that property.
        /// </summary>
        public new int PictoHeight
        {
            get
            {
                return (int)base.GetValue(MyAnimateButtonPicto.PictoHeightProperty);
            }
            set
            {
                base.SetValue(MyAnimateButtonPicto.PictoHeightProperty, value);
            }
        }

        public new int PictoWidth
        {
            get
            {
                return (int)base.GetValue(MyAnimateButtonPicto.PictoWidthProperty);
            }
            set
            {
                base.SetValue(MyAnimateButtonPicto.PictoWidthProperty, value);
            }
        }

        public double TranslateX
        {
            get
            {
                return (double)base.GetValue(MyAnimateButtonPicto.TranslateXProperty);
            }
            set
            {
                base.SetValue(MyAnimateButtonPicto.TranslateXProperty, value);
            }
        }

        static MyAnimateButtonPicto()
        {
            MyAnimateButtonPicto.PictoHeightProperty = DependencyProperty.Register(j.fl(-1849425736), typeof(int), typeof(MyAnimateButtonPicto), new PropertyMetadata(0));
            MyAnimateButtonPicto.PictoWidthProperty = DependencyProperty.Register(j.fl(-1849425746), typeof(int), typeof(MyAnimateButtonPicto), new PropertyMetadata(0));
            // Registered without metadata, so TranslateX starts at 0.0 until UpdateTranslateX
            // runs.
            MyAnimateButtonPicto.TranslateXProperty = DependencyProperty.Register(j.fl(-1849425761), typeof(double), typeof(MyAnimateButtonPicto));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyAnimateButtonPicto), new FrameworkPropertyMetadata(typeof(MyAnimateButtonPicto)));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextBlock textBlock = base.GetTemplateChild(j.fl(-1849425780)) as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            textBlock.SizeChanged += this.OnTextBlockSizeChanged;
            this.UpdateTranslateX();
        }


        private void OnTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateTranslateX();
        }

        private void UpdateTranslateX()
        {
            // Looked up on each call rather than cached, so it reads whichever text block the
            // current template holds.
            TextBlock textBlock = base.GetTemplateChild(j.fl(-1849425780)) as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            // For example, text 80 wide with PictoWidth 16 gives 40 + 16 = 56, so TranslateX
            // becomes -56.
            double num = textBlock.ActualWidth / 2.0 + this.PictoWidth;
            this.TranslateX = 0.0 - num;
        }
    }
}
