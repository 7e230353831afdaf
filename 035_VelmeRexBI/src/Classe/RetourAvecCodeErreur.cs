/*
 * Holds an outcome without a value, built from a flag, an exception or another result.
 * OperationReussie is one shared success instance, which works because the base exposes only
 * get-only properties.
 */
using MyException.FW.Interface;
using System;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// Defines the <see cref="RetourAvecCodeErreur" />
    /// </summary>
    public sealed class RetourAvecCodeErreur : RetourAvecCodeErreurBase
    {
        public static readonly RetourAvecCodeErreur OperationReussie = new RetourAvecCodeErreur(true, null, null);

        public RetourAvecCodeErreur(bool reussie, string codeErreur = null, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(reussie, false, codeErreur, messageErreur, detailErreur, isAvecPileAppel, pileAppel)
        {
        }

        /// <summary>
        /// A null code is passed on, and this non-generic base keeps it, so CodeErreur stays null
        /// here, unlike in the generic type.
        /// </summary>
        public RetourAvecCodeErreur(Exception ex, bool isAvecPileAppel = false, string message = null)
            : base(ex, isAvecPileAppel, null, message)


        {
        }

        public RetourAvecCodeErreur(IRetourAvecErreur retourAvecErreur, string codeErreur)
            : base(retourAvecErreur, codeErreur)
        {
        }
    }


}
