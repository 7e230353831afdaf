/*
 * Carries the result of a formula conversion: the converted string on success, or an error
 * message, detail and optional call stack on failure, exposed through IRetourAvecErreur<string>.
 */
using MyException.FW.Interface;
using System;

namespace GalroVik.FW.Struct
{
    public readonly struct RetourConversionFormule : IRetourAvecErreur<string>
    {
        private readonly string retour;
        private readonly bool resultatOperation;
        private readonly string messageErreur;
        private readonly string detailErreur;

        private readonly bool isException;
        private readonly string pileAppel;
        private RetourConversionFormule(string retour, bool resultatOperation, string messageErreur, string detailErreur = null)
        {
            // Clearing the whole struct first leaves isException false and pileAppel null on the
            // paths that never set them.
            this = default;

            this.retour = retour;
            this.resultatOperation = resultatOperation;
            this.messageErreur = messageErreur;
            this.detailErreur = detailErreur;
        }

        public RetourConversionFormule(string retour) : this(retour, true, null, null) { }

        /// <summary>
        /// Retour becomes string.Empty; the success flag is taken as given, so true can be passed
        /// along with a message.
        /// </summary>
        public RetourConversionFormule(bool reussie, string messageErreur, string detailErreur = null) : this(string.Empty, reussie, messageErreur, detailErreur) { }

        /// <summary>
        /// Without a message, the translated incident text is used; the detail holds the exception
        /// message without the stack, and the stack version is kept only when isAvecPileAppel is
        /// true.
        /// </summary>
        public RetourConversionFormule(Exception ex, bool isAvecPileAppel, string message = null) : this(false, message ?? MyTranslation.FW.Traduction.rs_IncidentSurvenu)
        {
            detailErreur = global::MyException.FW.Helper.ExceptionHelper.GetMessage(ex, false);

            if (isAvecPileAppel)
            {
                isException = true;
                pileAppel = global::MyException.FW.Helper.ExceptionHelper.GetMessage(ex, true);
            }
        }

        public string Retour => retour;

        public bool IsOperationReussie => resultatOperation;

        /// <summary>
        /// Constant: a conversion result is never reported as cancelled.
        /// </summary>
        public bool IsAnnuled => false;

        public string MessageErreur => messageErreur;

        public string DetailErreur => detailErreur;

        public bool IsException => isException;

        public string PileAppel => pileAppel;

        public bool IsAvecPileAppel => isException;
    }
}
