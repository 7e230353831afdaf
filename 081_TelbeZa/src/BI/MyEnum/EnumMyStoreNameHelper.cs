/*
 * Maps the local certificate store enum onto the framework's X509 StoreName through an extension
 * method, so a caller writes value.ToStore() wherever a StoreName is needed.
 */
namespace TelbeZa.BI.MyEnum
{
    /// <summary>
    /// Classe d'assistance pour EnumMyStoreName
    /// </summary>
    internal static class EnumMyStoreNameHelper
    {
        /// <summary>
        /// Converti la valeur de l'énumération EnumMyStoreName vers StoreName
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public static System.Security.Cryptography.X509Certificates.StoreName ToStore(this EnumMyStoreName myStoreName)
        {
            // Each of the three defined members maps to the StoreName of the same name; any other
            // value, such as a cast integer like 0 or 4, throws ArgumentOutOfRangeException
            // carrying that value.
            return myStoreName switch
            {
                EnumMyStoreName.Root => System.Security.Cryptography.X509Certificates.StoreName.Root,
                EnumMyStoreName.My => System.Security.Cryptography.X509Certificates.StoreName.My,
                EnumMyStoreName.TrustedPeople => System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople,
                _ => throw new ArgumentOutOfRangeException(nameof(myStoreName), myStoreName, $"Interne : Enum {myStoreName} non géré"),
            };
        }
    }
}
