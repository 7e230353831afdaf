/*
 * Works out the server's base URL, lower-cased: a configured value starting with http is used as
 * it is; otherwise the delegate's IIS binding is used, or its failure is logged and the configured
 * value kept.
 */
using System;

namespace MyIdentity.Server.Helper;

using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Helper;

public static class BindingIISHelper
{
    public static string GetUrl (string urlConfig, Func<RetourAvecErreur<string>> urlIis)
    {
        if (urlConfig.StartsWith ("http", StringComparison.OrdinalIgnoreCase))
        {
            return urlConfig.ToLower();
        }
       
        RetourAvecErreur<string> retour = urlIis.Invoke ();
        if (!retour.IsOperationReussie)
        {
            GalroVik.FW.Helper.Journal.EcrireJournal(retour.MessageErreur, enumLog: GalroVik.FW.Helper.EnumLog.JournalUtilisateur);
            return urlConfig.ToLower();
        }

        string url = retour.Retour!.ToLower();

        if (url.Contains ("*", StringComparison.Ordinal))
        {
            url = MyCore.FW.Helper.StringHelper.Remplacer (url, "*", "+", StringComparison.Ordinal);
        }

        var uriBuilder = new Uri (url);
        url = uriBuilder.GetLeftPart(UriPartial.Authority);

        return url.TrimEnd ('/');
    }
}
