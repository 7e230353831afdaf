/*
 * Shares one resource dictionary loaded from another assembly's XAML, plus string constants in
 * Pictos.
 */
using System.Windows;
using GalroVik.RUI.Vue.Helpers;

namespace GalroVik.RUI.Vue.Resources
{
    // Dictionnaire des images en Path 100% vectoriel
    public static class ResourceImagesVectorielles
    {
        /// <summary>
        /// Setting Source loads the XAML during static initialization, so a bad path fails as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        public static readonly ResourceDictionary DictionaryVectoriels = new() { Source = new("pack://application:,,,/GalroVik.FW.Win;component/Resources/Images/DictionnaireImagesVectorielles.xaml") };

        public readonly struct Pictos
        {
            public const string DOSSIER = "pictoCAL_Folder";
            public const string ADD = "pictoCAL_Add";
        }
    }
}
