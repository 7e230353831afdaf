/*
 * Protects and unprotects token bytes with Windows DPAPI at machine scope and carries them as
 * Base64 text.
 */
using MyIdentity.BI.DTO;
using System;
using System.Security.Cryptography;
using MyTranslation.FW;
using MyException.FW.Helper;
using MyIdentity.Server.ServicePersistanceLicence;
using System.ServiceModel;
using MyException.FW.Classe;
using MyIdentity.BI.Service.Interface;


namespace MyIdentity.Server
{
    public sealed class TokenGraphRecuperation : ITokenGraphRecuperationSimple
    {
        #region Lifetime
        public TokenGraphRecuperation()
        {

        }
        #endregion

        public RetourAvecErreur<byte[]?> GetUnprotectedToken(string token)
        {
            // Malformed Base64 or data protected on another machine raises an exception here
            // instead of an error result. Any process on this machine can unprotect.
            return ProtectedData.Unprotect(Convert.FromBase64String(token), null, DataProtectionScope.LocalMachine);
        }
        public RetourAvecErreur<string> GetProtectedToken(byte[] token)
        {
            return Convert.ToBase64String(ProtectedData.Protect(token, null, DataProtectionScope.LocalMachine));
        }



        public MyException.FW.Classe.RetourAvecErreur Fermer()
        {
            return RetourAvecErreur.OperationReussie;
           
        }
    }
}
