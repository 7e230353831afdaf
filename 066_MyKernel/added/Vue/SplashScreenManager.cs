using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.Views;
using GalroVik.RUI.Vue.Resources;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// The splash screen of a starting program: a SplashWindow with the product's name and colour, on a UI
    /// thread of its own so that it keeps painting while the start holds the main thread; its text follows
    /// the steps of the start until Arreter closes it.
    /// </summary>
    public static class SplashScreenManager
    {
        private static readonly object _Verrou = new object();
        private static SplashWindow _Fenetre;

        public static Task InitialiserAsync(EnumProduit produit)
        {
            var affichee = new TaskCompletionSource<bool>();
            var thread = new Thread(() =>
            {
                var fenetre = new SplashWindow(CouleursProduit.SolidColorBrushProduit, null, Editeur.GetNomProduit(produit, false), string.Empty, string.Empty, string.Empty);
                lock (_Verrou)
                {
                    _Fenetre = fenetre;
                }
                fenetre.Show();
                affichee.SetResult(true);
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return affichee.Task;
        }

        public static void ChangerMessage(string message)
        {
            SplashWindow fenetre = _Fenetre;
            fenetre?.Dispatcher.BeginInvoke(() => fenetre.bodyText.Text = message);
        }

        public static void Arreter()
        {
            SplashWindow fenetre;
            lock (_Verrou)
            {
                fenetre = _Fenetre;
                _Fenetre = null;
            }
            fenetre?.Dispatcher.BeginInvoke(() =>
            {
                fenetre.Close();
                fenetre.ShutdownDispatcher();
            });
        }
    }
}
