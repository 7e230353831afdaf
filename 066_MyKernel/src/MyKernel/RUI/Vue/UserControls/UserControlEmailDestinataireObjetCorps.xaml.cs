/*
 * Declares two dependency properties on the email recipient, subject and body control: a save
 * command, null by default, and a border brush, Gris32Foreground by default. Each name is
 * registered through a lambda on its wrapper property, and the wrappers only read or write through
 * GetValue and SetValue.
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
 /// Logique d'interaction pour UserControlEmailDestinataireObjetCorps.xaml
 /// </summary>
    public sealed partial class UserControlEmailDestinataireObjetCorps : UserControl
    {
        /// <summary>
        /// The registration name is taken from a lambda on the EnregistrerCommand property instead
        /// of a literal string, so renaming the property carries over to the name.
        /// </summary>
        private static readonly string PROPERTY_ENREGISTRERCOMMAND = MyCore.FW.Helper.ReflexionHelper<UserControlEmailDestinataireObjetCorps >.GetNomMembreSansAjout(p => p.EnregistrerCommand);
        /// <summary>
        /// The default is null, so the control has no save command until one is bound or set.
        /// </summary>
        public static readonly DependencyProperty EnregistrerCommandProperty = DependencyProperty.Register(PROPERTY_ENREGISTRERCOMMAND, typeof(ICommand), typeof(UserControlEmailDestinataireObjetCorps ), new UIPropertyMetadata(null));

        public ICommand EnregistrerCommand
        {
            get { return (ICommand)GetValue(EnregistrerCommandProperty); }
            set { SetValue(EnregistrerCommandProperty, value); }
        }


        private static readonly string PROPERTY_COULEURBORDURES = MyCore.FW.Helper.ReflexionHelper<UserControlEmailDestinataireObjetCorps >.GetNomMembreSansAjout(p => p.CouleurBordures);
        /// <summary>
        /// Registered as a default, Gris32Foreground is the brush every instance without its own
        /// CouleurBordures value will use.
        /// </summary>
        public static readonly DependencyProperty CouleurBorduresProperty = DependencyProperty.Register(PROPERTY_COULEURBORDURES, typeof(SolidColorBrush), typeof(UserControlEmailDestinataireObjetCorps ), new UIPropertyMetadata(GalroVik.RUI.Vue.Resources.Couleurs.Gris32Foreground));

        public SolidColorBrush CouleurBordures
        {
            get { return (SolidColorBrush)GetValue(CouleurBorduresProperty); }
            set { SetValue(CouleurBorduresProperty, value); }
        }

        public UserControlEmailDestinataireObjetCorps()
        {
            InitializeComponent();
        }
    }
}
