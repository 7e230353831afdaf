/*
 * Checks a login and an encrypted password against this machine's local accounts. MyDES decrypts
 * the password with the given salt before validation. Any exception is written to the journal and
 * turned into a failure result instead of propagating.
 */
using System;
using System.DirectoryServices.AccountManagement;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using GalroVik.FW.Cryptage;
using MyException.FW.Classe;

namespace MyServer.Service.Securite
{
    public static class AuthentificationWindows
    {
        public static RetourAvecErreur IsPasswordValide(string login, string motDePasse, string sel)
        {
            try
            {
                // ContextType.Machine validates against local accounts of this computer, not a
                // domain.
                using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                {
                    // The validation result becomes the success flag, and the wrong-login message
                    // goes with it.
                    return new RetourAvecErreur(pc.ValidateCredentials(login, MyDES.DeCrypter(motDePasse, sel), ContextOptions.Negotiate), Traduction.rs_LoginMdpIncorrect);
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(false, Traduction.rs_ImpossibleConnecterCompteService, e.Message);
            }
        }

    }
}
