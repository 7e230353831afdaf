/*
 * Button that hides the inherited Template with its own dependency property, readable by all but
 * settable only within this assembly.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    internal sealed class TemplatedButton : Button
    {
        public TemplatedButton()
        {
        }

        public new ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            internal set { SetValue(TemplateProperty, value); }
        }

        /// <summary>
        /// Declared above TemplateProperty so that static initialisation, which runs in textual
        /// order, sets this name before the property is registered with it.
        /// </summary>
        private static readonly string MyContentTemplatePourNotifyChanged = MyCore.FW.Helper.ReflexionHelper<TemplatedButton>.GetNomMembreAvecAjout(t => t.Template);

        public static new readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register(MyContentTemplatePourNotifyChanged, typeof(ControlTemplate), typeof(TemplatedButton));
    }
}
