using System.Linq;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using TelbeZa.RPC;

namespace VelmeRex.RPC.Client.Converters
{
    public static class ConverterRetourCodeErreurHelper
    {
        /// <summary>
        /// Converti un RetourAvecCodeErreurProto en un retour RetourAvecCodeErreur
        /// </summary>
        /// <param name="proto"></param>
        /// <returns></returns>
        public static RetourAvecCodeErreur ToRetour(this RetourAvecCodeErreurProto proto)
        {
            // Only the error part of the message is read; a successful result carries no value
            // through this path.
            return new RetourAvecCodeErreur(proto.Erreur.IsOperationReussie, proto.CodeErreur, 
                                            proto.Erreur.MessageErreur, proto.Erreur.DetailErreur, proto.Erreur.IsException, proto.Erreur.PileAppel);
        }

        /// <summary>
        /// Indique si le transfert des erreurs est requis et pourvoie retourner l'erreur d'envoi.
        /// </summary>
        /// <param name="retour">Retour de l'engin</param>
        /// <param name="erreurProto">Erreur du retour de l'engin au format de communication</param>
        /// <returns>Transfert des erreurs requis</returns>
        public static bool TryGetErreurProto<T>(this IRetourAvecCodeErreur<T> retour, out RetourAvecCodeErreurProto erreurProto)
        {
            // An error message is built only when the operation failed. On success the out value
            // is null and the method returns false.
            if (!retour.IsOperationReussie)
            {
                erreurProto = retour.ToRetourAvecCodeErreur().ToProto();
            }
            else
            {
                erreurProto = null;
            }

            return !retour.IsOperationReussie;
        }

        /// <summary>
        /// Converti un RetourAvecCodeErreurProto en un retour RetourAvecCodeErreur
        /// </summary>
        /// <param name="proto"></param>
        /// <returns></returns>
        public static RetourAvecCodeErreur<T> ToRetour<T>(this RetourAvecCodeErreurProto proto)
        {

            // The value is always default(T), because the message carries only the error state.
            return new RetourAvecCodeErreur<T>(default,
                                               proto.Erreur.IsOperationReussie,
                                               proto.CodeErreur,
                                               proto.Erreur.MessageErreur,
                                               proto.Erreur.DetailErreur,
                                               proto.Erreur.IsException,
                                               proto.Erreur.PileAppel);
        }

        /// <summary>
        /// Converti un RetourAvecCodeErreur en un retour RetourAvecCodeErreurProto
        /// </summary>
        /// <param name="retour"></param>
        /// <returns></returns>
        public static RetourAvecCodeErreurProto ToProto(this IRetourAvecCodeErreur retour)
        {
            // The message, detail and call stack go through ToSecureString before they are sent.
            return new RetourAvecCodeErreurProto
            {
                Erreur = new RetourAvecErreurProto
                {
                    IsOperationReussie = retour.IsOperationReussie,
                    MessageErreur = retour.MessageErreur.ToSecureString(),
                    DetailErreur = retour.DetailErreur.ToSecureString(),
                    IsException = retour.IsException,
                    PileAppel = retour.PileAppel.ToSecureString()
                },
                CodeErreur = retour.CodeErreur.ToSecureString()
            };
        }

        /// <summary>
        /// Converti une Exception en un retour RetourAvecCodeErreurProto
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static RetourAvecCodeErreurProto ToProto(this System.Exception ex)
        {
            // The exception is wrapped as a failed return, and the true flag is passed to the
            // constructor, then sent with the same conversion as any other return.
            return new RetourAvecCodeErreur(ex, true).ToProto();
        }

        /// <summary>
        /// Converti un RetourAvecListErreurProto en un retour RetourAvecListErreur
        /// </summary>
        /// <param name="proto"></param>
        /// <returns></returns>
        public static RetourAvecListErreur ToRetour(this RetourAvecListErreurProto proto)
        {
            // Each error becomes one RetourAvecErreur, with the detail passed first. The
            // constructor's argument order differs from the field order in the message.
            return new RetourAvecListErreur(proto.Erreurs.Select(erreur => new RetourAvecErreur(erreur.DetailErreur!,
                                                                                                erreur.IsOperationReussie,
                                                                                                erreur.IsException,
                                                                                                erreur.MessageErreur!,
                                                                                                erreur.PileAppel!)));
        }

    }
}
