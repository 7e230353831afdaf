/*
 * Null-tolerant extension methods that move execution attributes between AttributDTO objects and
 * their gRPC messages; each returns null when given null.
 */
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using TelbeZa.RPC;

namespace VelmeRex.RPC.Client.Converters
{
    public static class ConverterCenterHelper
    {
        
        /// <summary>
        /// Nom travels in the Groupe field, IsAttributGroupe is always sent as false, and the
        /// values are added to the message's repeated field.
        /// </summary>
        public static AttributExecutionProto? ToProto(this AttributDTO attribut)
        {
            if(attribut == null)
            {
                return null;
            }
            return new AttributExecutionProto
            {
                Groupe = attribut.Nom,
                IsAttributGroupe = false,
                Valeurs = { attribut.Valeurs}
            };
        }
        
        public static AttributDTO? ToObjet(this AttributExecutionProto attribut)
        {
            if(attribut == null)
            {
                return null;
            }
            // IsAttributGroupe is not read back, so a round trip keeps only the name and values;
            // ToList gives the DTO a list of its own.
            return new AttributDTO
                   {
                       Nom = attribut.Groupe,
                       Valeurs = attribut.Valeurs.ToList(),
                   };
        }

        public static AttributsExecutionProto? ToProto(this List<AttributDTO> attributs)
        {
            if (attributs == null)
            {
                return null;
            }
            // A null element maps to null, which a protobuf repeated field rejects, so every
            // element of the list must be non-null.
            return new AttributsExecutionProto { AttributsExecution = { attributs.Select(x => x.ToProto()) } };
        }

        public static List<AttributDTO>? ToListeAttributDTO(this AttributsExecutionProto attributs)
        {
            if (attributs == null)
            {
                return null;
            }
            return attributs.AttributsExecution.Select(x => x.ToObjet()).ToList();
        }


    }
}
