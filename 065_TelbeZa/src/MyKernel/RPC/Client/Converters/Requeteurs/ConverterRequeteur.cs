/*
 * Converts query results between domain objects and protobuf messages, in both directions. The
 * results are tables held as lists of rows of objects, single rows, pages of records that each
 * carry their own errors, and table data with column names. A result wrapped in RetourAvecErreur
 * travels as a message with a oneof that holds either the value or the error. Decoding switches on
 * which case is set, and encoding picks the case from IsOperationReussie. Row values and errors go
 * through converters from the imported helper libraries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters.Requeteurs
{
    public static class ConverterRequeteur
    {
        public static ListListObjectProto ToProto(this List<List<object>> liste)
        {
            var result = new List<ListObjectProto>();
            // Each row is converted by the row-level ToProto and appended in turn. The
            // null-forgiving operator only quiets the compiler and has no effect at run time.
            liste.ForEach(e => result.Add(e!.ToProto()));
            return new ListListObjectProto
            {
                Liste = { result }
            };
        }

        public static List<List<object>> ToObjet(this ListListObjectProto listeProto)
        {
            var result = new List<List<object>>();
            // A null Liste skips the loop, and the result is then an empty list rather than null.
            listeProto.Liste?.ForEach(e => result.Add(e.ToObjet()));
            return result;
        }
        
        
        public static RetourAvecErreur<List<List<object>>> ToRetour(this RetourListListObjectProto retourProto)
        {
            // The Valeur arm yields the bare table. The switch expression can only type-check if
            // an implicit conversion turns it into a RetourAvecErreur. A message with neither case
            // set gives the helper's result built from null instead of failing.
            return retourProto.RetourCase switch
            {
                RetourListListObjectProto.RetourOneofCase.Valeur => retourProto.Valeur.ToObjet(),
                RetourListListObjectProto.RetourOneofCase.Erreur => retourProto.Erreur.ToRetour<List<List<object>>>(),
                RetourListListObjectProto.RetourOneofCase.None => RetourAvecErreurHelper.Create<List<List<object>>>(null),
                _ => throw new ArgumentOutOfRangeException(nameof(retourProto), retourProto, null)
            };
        }

        public static RetourListListObjectProto ToProto(
            this RetourAvecErreur<List<List<object>>> objet)
        {
            // Assigning one member of a protobuf oneof clears the other, so each message carries
            // either the error or the value, never both. On failure the value held by objet is not
            // sent.
            if (objet.IsOperationReussie == false)
            {
                return new RetourListListObjectProto
                {
                    Erreur = ConverterIdentityHelper.ToProto(objet)
                };
            }
            
            return new RetourListListObjectProto
            {
                Valeur = objet.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<List<object>> ToRetour(this RetourListObjectProto retourProto)
        {
            // Same decoding as for whole tables, applied to a single row.
            return retourProto.RetourCase switch
            {
                RetourListObjectProto.RetourOneofCase.Valeur => retourProto.Valeur.ToObjet(),
                RetourListObjectProto.RetourOneofCase.Erreur => retourProto.Erreur.ToRetour<List<object>>(),
                RetourListObjectProto.RetourOneofCase.None => RetourAvecErreurHelper.Create<List<object>>(null),
                _ => throw new ArgumentOutOfRangeException(nameof(retourProto), retourProto, null)
            };
        }

        public static RetourListObjectProto ToProto(
            this RetourAvecErreur<List<object>> objet)
        {
            if (objet.IsOperationReussie == false)
            {
                return new RetourListObjectProto
                {
                    Erreur = ConverterIdentityHelper.ToProto(objet)
                };
            }
            
            return new RetourListObjectProto
            {
                Valeur = objet.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> ToRetour(this RetourCurrentProto retourProto)
        {
            // Decodes a page of records. The value case converts the page through ToObjet, which
            // decodes each element with the per-record decoder below.
            return retourProto.RetourCase switch
            {
                RetourCurrentProto.RetourOneofCase.Valeur => retourProto.Valeur.ToObjet(),
                RetourCurrentProto.RetourOneofCase.Erreur => retourProto.Erreur.ToRetour<Page<RetourAvecListErreur<Enregistrement>>>(),
                RetourCurrentProto.RetourOneofCase.None => RetourAvecErreurHelper.Create<Page<RetourAvecListErreur<Enregistrement>>>(null),
                _ => throw new ArgumentOutOfRangeException(nameof(retourProto), retourProto, null)
            };
        }

        public static Page<RetourAvecListErreur<Enregistrement>> ToObjet(this PageProto pageProto)
        {
            Page<RetourAvecListErreur<Enregistrement>> page = new Page<RetourAvecListErreur<Enregistrement>>();
            // A null element list leaves the page with no elements added. Otherwise elements are
            // added in their wire order.
            pageProto.Elements?.ForEach(pageElementProto =>
                page.Elements.Add(pageElementProto.ToRetour()));
            return page;
        }

        public static RetourAvecListErreur<Enregistrement>
            ToRetour(this RetourListErreurEnregistrementProto retourProto)
        {
            // The presence of errors chooses the constructor. With two wire errors, for example,
            // the record is built from its value and both converted errors; with none, only the
            // value is kept. When Valeur is absent, null is passed as the value.
            if (retourProto.Erreurs != null && retourProto.Erreurs.Count > 0)
            {
                // Select is deferred, so each error is converted only when the sequence is
                // enumerated.
                var erreurs = retourProto.Erreurs.Select(e => e.ToRetour());
                return new RetourAvecListErreur<Enregistrement>(retourProto.Valeur?.ToObjet(), erreurs);
            }
            
            return new RetourAvecListErreur<Enregistrement>(retourProto.Valeur?.ToObjet());
        }

        public static RetourCurrentProto ToProto(this RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> objet)
        {
            if (objet.IsOperationReussie == false)
            {
                return new RetourCurrentProto
                {
                    Erreur = ConverterIdentityHelper.ToProto(objet)
                };
            }
            
            return new RetourCurrentProto
            {
                Valeur = objet.Retour.ToProto()
            };
        }

        public static PageProto ToProto(this Page<RetourAvecListErreur<Enregistrement>> page)
        {
            var elementsProto = new List<RetourListErreurEnregistrementProto>();
            page.Elements.ForEach(e => elementsProto.Add(e.ToProto()));
            return new PageProto
            {
                Elements =
                {
                    elementsProto
                }
            };
        }

        public static RetourListErreurEnregistrementProto ToProto(
            this RetourAvecListErreur<Enregistrement> objet)
        {
            // A successful record sends only its value. A failed one sends only its errors, and
            // its value is not encoded.
            if (objet.IsOperationReussie)
            {
                return new RetourListErreurEnregistrementProto()
                {
                    Valeur = objet.Retour.ToProto()
                };
            }

            var erreurs = new List<RetourAvecErreurProto>();
            objet.Erreurs.ForEach(e => erreurs.Add(e.ToProto()));
            
            return new RetourListErreurEnregistrementProto
            {
                Erreurs =
                {
                    erreurs
                }
            };
        }

        internal static RetourAvecErreur<InfoGetDonnees> ToRetourInfoGetDonnees(this GetTableDonneeResponse @as)
        {
            // Unlike the other decoders, this one treats a response with neither case set as an
            // internal error and throws InterneException, instead of giving a result built from
            // null. Any other case value throws ArgumentOutOfRangeException.
            return @as.RetourCase switch
            {
                GetTableDonneeResponse.RetourOneofCase.None => throw new InterneException(
                    "Il manque l'un des deux arguments pour l'appel au webservice GetTableDonnee"),
                GetTableDonneeResponse.RetourOneofCase.Erreur => @as.Erreur.ToRetour<InfoGetDonnees>(),
                GetTableDonneeResponse.RetourOneofCase.InfoGetDonnees => @as.InfoGetDonnees.ToObjet(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public static GetTableDonneeResponse ToProto(this RetourAvecErreur<InfoGetDonnees> objet)
        {
            if (objet.IsOperationReussie == false)
            {
                return new GetTableDonneeResponse()
                {
                    Erreur = ConverterIdentityHelper.ToProto(objet)
                };
            }
            

            return new GetTableDonneeResponse()
            {
                InfoGetDonnees = objet.Retour.ToProto()
            };
        }
        

        private static InfoGetDonnees ToObjet(this InfoGetDonneesProto @as)
        {
            // The rows are materialized into a new array and the column names are copied into a
            // new list before the domain object is built.
            return new InfoGetDonnees(@as.Donnees.ToEnumerableObjectArray().ToArray(), @as.Colonnes.ToList());
        }

        private static InfoGetDonneesProto ToProto(this InfoGetDonnees @as)
        {
            // The collection initializers append into the message's own repeated fields. The
            // columns are copied to a list before they are added.
            return new InfoGetDonneesProto()
            {
                Donnees = {@as.Donnees.ToProto()},
                Colonnes = {@as.Colonnes.ToList()}
            };
        }
    }
}
