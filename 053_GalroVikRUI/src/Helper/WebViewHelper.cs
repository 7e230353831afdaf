/*
 * Creates a WebView2 environment whose user data folder sits under the per-user local application
 * data folder, with the browser language set from the caller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using MyFile.Data.Helper;

namespace GalroVik.RUI.Helper
{
    /// <summary>
    /// Classe statique contenant des méthodes liées à l'affichage de page web
    /// </summary>
    public static class WebViewHelper
    {
        /// <summary>
        /// Relative path only; CreateAsync roots it under the local application data folder, so
        /// every call uses the same data folder.
        /// </summary>
        private static readonly string _dossierWebView2 = PathHelper.Combiner("GalroVik", "WebView2");

        #region Méthodes publiques statiques

        public static async Task<CoreWebView2Environment> CreateAsync(string langue)
        {
            // The langue string is passed unchanged as the WebView2 language option.
            return await CoreWebView2Environment.CreateAsync(userDataFolder: PathHelper.Combiner(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _dossierWebView2), options: new CoreWebView2EnvironmentOptions { Language = langue });
        }

        #endregion
    }
}
