/*
 * Converts a protobuf list of per-item string-list results into a List of
 * RetourAvecErreur<List<string>> and back, each element going through its own single-result
 * converter.
 */
using System.Collections.Generic;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters.Requeteurs
{
    public static class ConverterRequeteurText
    {
        /// <summary>
        /// A null Liste yields an empty list. Each element keeps its position and its own success
        /// or error.
        /// </summary>
        public static List<RetourAvecErreur<List<string>>> ToListe(this ListRetourListStringProto listeProto)
        {
            List<RetourAvecErreur<List<string>>> liste = new List<RetourAvecErreur<List<string>>>();
            listeProto.Liste?.ForEach(x => liste.Add(x.ToRetourListeString()));
            return liste;
        }

        /// <summary>
        /// A null list becomes a message with no entries.
        /// </summary>
        public static ListRetourListStringProto ToProto(this List<RetourAvecErreur<List<string>>> liste)
        {
            List<RetourListStringProto> protoListe = new List<RetourListStringProto>();
            liste?.ForEach(x => protoListe.Add(x.ToProto()));
            return new ListRetourListStringProto()
            {
                Liste = { protoListe }
            };
        }
    }
}
