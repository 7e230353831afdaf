/*
 * Declares three dependency properties on the email subject and body control: a save command, a
 * file-adding command, both null by default, and a border brush. Each registration takes its name
 * from a lambda on its wrapper property. WPF bindings call GetValue and SetValue directly rather
 * than the CLR wrappers, so any logic added to a wrapper would be skipped.
 */
using GalroVik.FW.Model.Email;
using GalroVik.RUI.Commande;
using GalroVik.RUI.Dao;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.UserControls
{
 /// <summary>
 /// Logique d'interaction pour UserControlEmailObjetCorps.xaml
 /// </summary>
    public sealed partial class UserControlEmailObjetCorps : UserControl
    {
        /// <summary>
        /// The property name comes from a lambda on EnregistrerCommand rather than a literal
        /// string, so it matches the wrapper name as WPF needs.
        /// </summary>
        private static readonly string PROPERTY_ENREGISTRERCOMMAND = MyCore.FW.Helper.ReflexionHelper<UserControlEmailObjetCorps>.GetNomMembreSansAjout(p => p.EnregistrerCommand);
        /// <summary>
        /// With a null default, nothing runs for save until a command is supplied.
        /// </summary>
        public static readonly DependencyProperty EnregistrerCommandProperty = DependencyProperty.Register(PROPERTY_ENREGISTRERCOMMAND, typeof(ICommand), typeof(UserControlEmailObjetCorps), new UIPropertyMetadata(null));

        public ICommand EnregistrerCommand
        {
            get { return (ICommand)GetValue(EnregistrerCommandProperty); }
            set { SetValue(EnregistrerCommandProperty, value); }
        }

        /// <summary>
        /// Named the same way, so AjouterFichierCommand resolves to the name of its wrapper
        /// property.
        /// </summary>
        private static readonly string PROPERTY_AJOUTERFICHIERCOMMAND = MyCore.FW.Helper.ReflexionHelper<UserControlEmailObjetCorps>.GetNomMembreSansAjout(p => p.AjouterFichierCommand);
        public static readonly DependencyProperty AjouterFichierCommandProperty = DependencyProperty.Register(PROPERTY_AJOUTERFICHIERCOMMAND, typeof(ICommand), typeof(UserControlEmailObjetCorps), new UIPropertyMetadata(null));

        public ICommand AjouterFichierCommand
        {
            get { return (ICommand)GetValue(AjouterFichierCommandProperty); }
            set { SetValue(AjouterFichierCommandProperty, value); }
        }

        private static readonly string PROPERTY_COULEURBORDURES = MyCore.FW.Helper.ReflexionHelper<UserControlEmailObjetCorps>.GetNomMembreSansAjout(p => p.CouleurBordures);
        /// <summary>
        /// Every instance without its own brush falls back to the single shared Gris32Foreground
        /// default.
        /// </summary>
        public static readonly DependencyProperty CouleurBorduresProperty = DependencyProperty.Register(PROPERTY_COULEURBORDURES, typeof(SolidColorBrush), typeof(UserControlEmailObjetCorps), new UIPropertyMetadata(GalroVik.RUI.Vue.Resources.Couleurs.Gris32Foreground));

        public SolidColorBrush CouleurBordures
        {
            get { return (SolidColorBrush)GetValue(CouleurBorduresProperty); }
            set { SetValue(CouleurBorduresProperty, value); }
        }

        public UserControlEmailObjetCorps()
        {
            InitializeComponent();
        }
    }
}
