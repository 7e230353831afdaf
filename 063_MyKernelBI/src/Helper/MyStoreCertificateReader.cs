/*
 * Finds a certificate in a named X509 store and returns it, or a translated error, wrapped in
 * RetourAvecErreur. Among the matches that are valid at the current local time, the one with the
 * latest NotBefore is chosen. Having no such match throws, and the catch turns that into an error
 * naming the item, store and location. The store is closed in finally on every path.
 */
using System.Security.Cryptography.X509Certificates;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyTranslation.FW;

namespace MyKernel.BI.Helper;

public static class MyStoreCertificateReader
{
    public static RetourAvecErreur<X509Certificate2> GetSafeCertificate(X509FindType findType, Func<string> itemToFindFunc,
        StoreName name = StoreName.My, StoreLocation location = StoreLocation.LocalMachine, bool ignoreValidite = false)
    {
        X509Certificate2 result;
        X509Store store = null;
        // Called before the try block, so an exception thrown by itemToFindFunc is not converted
        // into an error result.
        string item = itemToFindFunc();

        try
        {
            store = new X509Store(name, location);
            store.Open(OpenFlags.ReadOnly);

            // The validOnly argument is set to !ignoreValidite, so chain validation is skipped
            // when validity is ignored.
            X509Certificate2Collection certCollection = store.Certificates.Find(findType, item, !ignoreValidite);
            DateTime date = DateTime.Now;

            // The date window filter applies even when ignoreValidite is true.
            result = certCollection
                .Where(x => x.NotAfter > date && x.NotBefore < date)
                .MaxBy(c => c.NotBefore) ?? throw new ArgumentException();

            // The private key requirement is waived when ignoreValidite is true.
            if (!ignoreValidite && !result.HasPrivateKey)
            {
                return new RetourAvecErreur<X509Certificate2>(new RetourAvecErreur(false, string.Format(Traduction.rs_CertificatSSL0EstPasUtilisableSansClePriveeAssociee, string.IsNullOrEmpty(result.FriendlyName) ? result.Subject : result.FriendlyName), null, false, null));
            }
            else
            {
                return result;
            }
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur<X509Certificate2>(ex, true, string.Format(Traduction.rs_ErreurLectureCertificatSSL0Magasin12, item, name, location));
        }
        finally
        {
            store?.Close();
        }
    }
}
