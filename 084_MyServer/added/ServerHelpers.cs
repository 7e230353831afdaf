using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Helper;
using MyTranslation.FW;

namespace MyServer.RUI.VueModele
{
    /// <summary>
    /// Helpers that the server manager's view models call on the service's state and the SSL store.
    /// </summary>
    internal static class ServerHelpers
    {
        /// <summary>
        /// Finds the certificate whose subject is sujet in the local machine's store.
        /// </summary>
        internal static bool TryGetCertificateInMagasin(this StoreName magasin, string sujet, out X509Certificate2? certificat)
        {
            certificat = MyStoreCertificateReader.GetSafeCertificate(X509FindType.FindBySubjectDistinguishedName, () => sujet, magasin, StoreLocation.LocalMachine, false).Retour;
            return certificat != null;
        }

        /// <summary>
        /// The state's text, read under the enum's name like the other enum translations.
        /// </summary>
        internal static Func<string> GetTraduction(this ServiceControllerStatus status)
            => () => Traduction.GetRessource("rs_ServiceControllerStatus_" + status, CultureInfo.CurrentUICulture);
    }
}

/// <summary>
/// The project dialog's folder choice.
/// </summary>
internal static class ProprieteHelperRUI
{
    internal enum EnumTypeBrowse
    {
        Folder
    }

    /// <summary>
    /// Asks for a folder; the current path stays when the dialog is cancelled.
    /// </summary>
    internal static string Browse(string titre, EnumTypeBrowse typeBrowse, string cheminInitial)
        => Prompt.ShowFolderBrowserDialog(titre, out string chemin, cheminInitial) == EnumDialogResult.OK ? chemin : cheminInitial;
}
