/*
 * Carries an operation result over WCF as headers only: success flag, cancel flag, error message
 * and detail, exception flag, stack trace, file name and full path. The constructors build a
 * success with file info, a failure from an exception, or a copy of any IRetourAvecErreur. Each of
 * them goes through the private constructor, and none sets IsAnnuled, so it stays false unless
 * assigned later.
 */
using System;
using System.ServiceModel;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Streaming
{
    [MessageContract]
    public sealed class MyMessageRetour : IRetourAvecErreur
    {
        private bool _isOperationReussie;
        private bool _isAnnuled;
        private string _messageErreur;
        private string _detailErreur;
        private bool _isException;
        private string _pileAppel;
        private string _nomFichier;
        private string _cheminComplet;

        public MyMessageRetour()
        {
        }

        /// <summary>
        /// Builds a success with empty error fields and no exception, carrying only the file name
        /// and its full path.
        /// </summary>
        internal MyMessageRetour(string nomFichier, string cheminComplet) : this(true, string.Empty, string.Empty, nomFichier, cheminComplet, false, string.Empty)
        {
        }

        /// <summary>
        /// A null message is replaced by the translated generic incident text. The detail is the
        /// short exception message. Only when isAvecPileAppel is true does it set IsException and
        /// store the full exception message as PileAppel; otherwise they stay false and empty.
        /// </summary>
        public MyMessageRetour(Exception ex, bool isAvecPileAppel, string message = null)
            : this(false, message ??= Traduction.rs_IncidentSurvenu, ExceptionHelper.GetMessage(ex, conFullMessage: false), string.Empty, string.Empty, false, string.Empty)
        {
            if (isAvecPileAppel)
            {
                IsException = true;
                PileAppel = ExceptionHelper.GetMessage(ex, conFullMessage: true);
            }
        }

        /// <summary>
        /// Copies the status, error and stack fields of another result. The file name and path are
        /// left empty, and IsAnnuled is not copied.
        /// </summary>
        internal MyMessageRetour(IRetourAvecErreur retour)
            : this(retour.IsOperationReussie, retour.MessageErreur, retour.DetailErreur, string.Empty, string.Empty, retour.IsException, retour.PileAppel)
        {
        }

        /// <summary>
        /// Sets every header except IsAnnuled. The optional parameters default to empty strings and
        /// false.
        /// </summary>
        private MyMessageRetour(bool isOperationReussie, string messageErreur, string detailErreur = "", string nomFichier = "", string cheminComplet = "", bool isException = false, string pileAppel = "")
        {
            IsOperationReussie = isOperationReussie;
            MessageErreur = messageErreur;
            DetailErreur = detailErreur;
            NomFichier = nomFichier;
            CheminComplet = cheminComplet;
            IsException = isException;
            PileAppel = pileAppel;
        }

        /// <summary>
        /// The header names are the wire names; changing them breaks existing clients.
        /// </summary>
        [MessageHeader(Name = "IsSuccessfulOperation")]
        public bool IsOperationReussie
        {
            get => _isOperationReussie;
            set => _isOperationReussie = value;
        }

        [MessageHeader(Name = "IsCancelled")]
        public bool IsAnnuled
        {
            get => _isAnnuled;
            set => _isAnnuled = value;
        }

        [MessageHeader(Name = "ErrorMessage")]
        public string MessageErreur
        {
            get => _messageErreur;
            set => _messageErreur = value;
        }

        [MessageHeader(Name = "ErrorDetail")]
        public string DetailErreur
        {
            get => _detailErreur;
            set => _detailErreur = value;
        }

        [MessageHeader(Name = "IsException")]
        public bool IsException
        {
            get => _isException;
            set => _isException = value;
        }

        [MessageHeader(Name = "StackTrace")]
        public string PileAppel
        {
            get => _pileAppel;
            set => _pileAppel = value;
        }

        [MessageHeader(Name = "FileName")]
        public string NomFichier
        {
            get => _nomFichier;
            set => _nomFichier = value;
        }

        [MessageHeader(Name = "FilePath")]
        public string CheminComplet
        {
            get => _cheminComplet;
            set => _cheminComplet = value;
        }
    }
}
