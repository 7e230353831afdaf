/*
 * Declares token conversions in both directions, string to bytes and bytes to string, plus Fermer.
 */
using MyException.FW.Classe;

namespace MyIdentity.BI.Service.Interface
{
    public interface ITokenGraphRecuperationSimple
    {
        RetourAvecErreur<byte[]> GetUnprotectedToken(string token);

        RetourAvecErreur<string> GetProtectedToken(byte[] token);

        RetourAvecErreur Fermer();
    }
}
