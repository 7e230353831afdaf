/*
 * Wraps an operation's outcome together with a typed value. On top of the shared base, it adds the
 * ways callers build and read such a result: from a plain value, from a code, from another result
 * or from an exception. Each constructor either forwards its arguments or fills gaps such as a
 * missing message or code before the base stores them as read-only properties. A bare value
 * converts implicitly into a successful result, and callers read results back through
 * deconstruction or TryGetRetour.
 */
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using System;

namespace VelmeRex.BI.Classe
{
    using CodesErreur = CodeErreur;

    public sealed class RetourAvecCodeErreur<T> : RetourAvecCodeErreurBase<T>
    {
        public RetourAvecCodeErreur(T retour, bool reussie = true, string codeErreur = null, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
            : base(retour, reussie, false, codeErreur, messageErreur, detailErreur, isAvecPileAppel, pileAppel)
        {
        }

        public RetourAvecCodeErreur(IRetourAvecCodeErreur resultat) : base(resultat)
        {
        }


        public RetourAvecCodeErreur(IRetourAvecErreur resultat, string codeErreur)
            : base(resultat, codeErreur)
        {
        }


        /// <summary>
        /// Builds a failed, non-cancelled result whose Retour is default. A null or empty message
        /// is replaced by the code, so new RetourAvecCodeErreur&lt;int&gt;("X") gets MessageErreur
        /// "X".
        /// </summary>
        public RetourAvecCodeErreur(string codeErreur, string messageErreur = null, string detailErreur = null)
            : base(codeErreur, string.IsNullOrEmpty(messageErreur) ? codeErreur : messageErreur!, detailErreur)
        {
        }


        public RetourAvecCodeErreur(Exception ex, bool isAvecPileAppel, string codeErreur, string message = null)
            : base(ex, isAvecPileAppel, codeErreur, message)
        {
        }

        public RetourAvecCodeErreur(Exception ex, bool isAvecPileAppel = false, string message = null)
    : this(ex, isAvecPileAppel, CodesErreur.OperationEnErreurCode, message)
        {
        }

        public void Deconstruct(out T retour, out bool isOperationReussie, out string messageErreur,
            out string detailErreur, out string statusCode)
        {
            isOperationReussie = this.IsOperationReussie;
            retour = this.Retour;
            messageErreur = this.MessageErreur;
            detailErreur = this.DetailErreur;
            statusCode = this.CodeErreur;
        }


        public static implicit operator RetourAvecCodeErreur<T>(T valeur)
        {
            return new RetourAvecCodeErreur<T>(valeur, true, null);
        }

        public bool TryGetRetour(out T retour)
        {
            // A failed result hands back default(T) even when a value was given to the
            // constructor; a failure built with retour 5 yields 0 and false.
            retour = this.IsOperationReussie ? this.Retour : default!;
            return this.IsOperationReussie;
        }
    }


}
