/*
 * Stores the state of an operation result: success, cancellation, error code, message, detail and
 * optionally a call stack. All of these are get-only properties set once in the constructors. The
 * non-generic base does the storing. The generic subclass adds a Retour value and routes every one
 * of its constructors into the primary one, defaulting Retour wherever no value is given. Results
 * can be built from flags, from an exception, or by copying another result while substituting an
 * error code.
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
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;

namespace VelmeRex.BI.Classe
{
    using CodesErreur = CodeErreur;

    /// <summary>
    /// Defines the <see cref="RetourAvecCodeErreurBase" />
    /// </summary>
    public abstract class RetourAvecCodeErreurBase : IRetourAvecCodeErreur
    {
        protected RetourAvecCodeErreurBase(bool reussie, bool isAnnuled, string codeErreur, string messageErreur, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null)
        {
            // A result cannot be both cancelled and successful. Every other combination is
            // accepted, including a failure with no code and no message.
            if (isAnnuled && reussie) { throw new InterneException("Résultat impossible - annulé et réussi"); }


            this.IsOperationReussie = reussie;
            this.IsAnnuled = isAnnuled;
         
            this.MessageErreur = messageErreur;
            this.DetailErreur = detailErreur;
            this.IsException = isAvecPileAppel;
            this.PileAppel = pileAppel;
            this.CodeErreur = codeErreur;

        }

        /// <summary>
        /// Always a failure that is not cancelled, with DetailErreur set from ex.GetMessage(false).
        /// The chained constructor clears IsException and PileAppel. They are then set, to true and
        /// to ex.GetMessage(true), only when isAvecPileAppel is true.
        /// </summary>
        protected RetourAvecCodeErreurBase(Exception ex, bool isAvecPileAppel, string codeErreur, string message = null)
            : this(false, false, codeErreur, message, ex.GetMessage(false), false, null)
        {
            if (!isAvecPileAppel) { return; }

            this.IsException = true;
            this.PileAppel = ex.GetMessage(true);
        }

        /// <summary>
        /// Copies the flags, message and detail but passes false and null for the stack, so
        /// IsException and PileAppel are not carried over. The generic overload taking the same
        /// arguments does copy them.
        /// </summary>
        public RetourAvecCodeErreurBase(IRetourAvecErreur retourAvecErreur, string codeErreur)
            : this(retourAvecErreur.IsOperationReussie, retourAvecErreur.IsAnnuled, codeErreur, retourAvecErreur.MessageErreur, retourAvecErreur.DetailErreur, false, null)
        {
        }

        /// <summary>
        /// Gets a value indicating whether IsAnnuled.
        /// </summary>
        public bool IsAnnuled { get; }


        /// <summary>
        /// Gets a value indicating whether IsOperationReussie.
        /// </summary>
        public bool IsOperationReussie { get; }

        public string CodeErreur { get; }
        public string MessageErreur { get; }
        public string DetailErreur { get; }

        /// <summary>
        /// True only when a call stack was asked for; an exception result built with
        /// isAvecPileAppel false leaves it false.
        /// </summary>
        public bool IsException { get; }

        public string PileAppel { get; }
    }

    /// <summary>
    /// Defines the <see cref="RetourAvecCodeErreurBase{T}" />
    /// </summary>
    public abstract class RetourAvecCodeErreurBase<T> : RetourAvecCodeErreurBase
    {
        protected RetourAvecCodeErreurBase(T retour, bool reussie, bool isAnnuled, string codeErreur, string messageErreur = null, string detailErreur = null, bool isAvecPileAppel = false, string pileAppel = null) : base(reussie, isAnnuled, codeErreur, messageErreur, detailErreur, isAvecPileAppel, pileAppel)
        {
            this.Retour = retour;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RetourAvecCodeErreurBase{T}"/> class.
        /// </summary>
        /// <param name="resultat">The resultat<see cref="IRetourAvecCodeErreur"/></param>
        protected RetourAvecCodeErreurBase(IRetourAvecCodeErreur resultat)
 : this(default!, resultat.IsOperationReussie, resultat.IsAnnuled, resultat.CodeErreur, resultat.MessageErreur,
            resultat.DetailErreur, resultat.IsException, resultat.PileAppel)
        { }

        protected RetourAvecCodeErreurBase(IRetourAvecCodeErreur resultat, T retour)
: this(retour, resultat.IsOperationReussie, resultat.IsAnnuled, resultat.CodeErreur, resultat.MessageErreur,
           resultat.DetailErreur, resultat.IsException, resultat.PileAppel)
        { }


        protected RetourAvecCodeErreurBase(IRetourAvecErreur resultat, string codeErreur)
            : this(default!, resultat.IsOperationReussie, resultat.IsAnnuled, codeErreur, resultat.MessageErreur,
                resultat.DetailErreur, resultat.IsException, resultat.PileAppel)
        { }


        protected RetourAvecCodeErreurBase(string codeErreur, string messageErreur, string detailErreur = null)
            : this(default!, false, false, codeErreur, messageErreur, detailErreur, false, null)
        {
        }

        /// <summary>
        /// A null code becomes CodesErreur.OperationEnErreurCode, so new
        /// RetourAvecCodeErreur&lt;int&gt;(ex) fails with that code and a Retour of 0.
        /// </summary>
        protected RetourAvecCodeErreurBase(Exception ex, bool isAvecPileAppel,string? codeErreur, string message = null)
            : base(ex, isAvecPileAppel, codeErreur??CodesErreur.OperationEnErreurCode, message)
        {
            this.Retour = default!;
        }

        /// <summary>
        /// Gets the Retour.
        /// </summary>
        public T Retour { get; }
    }
}
