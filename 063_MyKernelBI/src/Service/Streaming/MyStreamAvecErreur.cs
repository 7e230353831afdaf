/*
 * Pairs a stream in the message body with status headers, so a download can report an error in the
 * same reply. The failure constructors put an empty MemoryStream in place of data, so the body has
 * a stream in those cases. Dispose releases the held stream, which ties the stream's lifetime to
 * this object.
 */
using System;
using System.IO;
using System.ServiceModel;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Streaming
{
    [MessageContract]
    public sealed class MyStreamAvecErreur : IRetourAvecErreur, IDisposable
    {
        private bool _isOperationReussie;
        private bool _isAnnuled;
        private string _messageErreur;
        private string _detailErreur;
        private bool _isException;
        private string _pileAppel;
        private Stream _stream;

        public MyStreamAvecErreur()
        {
        }

        /// <summary>
        /// Builds a success with empty error message and detail.
        /// </summary>
        public MyStreamAvecErreur(Stream stream)
            : this(stream, true, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Uses the translated generic incident text as the message and the short exception message
        /// as the detail. The full message goes to PileAppel only when isAvecPileAppel is true.
        /// </summary>
        public MyStreamAvecErreur(Exception ex, bool isAvecPileAppel) : this(new MemoryStream(), false, Traduction.rs_IncidentSurvenu, ExceptionHelper.GetMessage(ex, false))
        {
            if (isAvecPileAppel)
            {
                IsException = true;
                PileAppel = ExceptionHelper.GetMessage(ex, conFullMessage: true);
            }
        }

        /// <summary>
        /// Builds a failure with a caller-supplied message and an empty stream.
        /// </summary>
        public MyStreamAvecErreur(string erreur, string detailEreur = null) : this(new MemoryStream(), false, erreur, detailEreur)
        {
        }

        /// <summary>
        /// IsException, PileAppel and IsAnnuled are not set here and keep their defaults unless
        /// assigned afterwards.
        /// </summary>
        public MyStreamAvecErreur(Stream stream, bool isOperationReussie, string erreur, string detailEreur = null)
        {
            IsOperationReussie = isOperationReussie;
            MessageErreur = erreur;
            DetailErreur = detailEreur;
            Stream = stream;
        }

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

        [MessageBodyMember(Name = "Stream")]
        public Stream Stream
        {
            get => _stream;
            set => _stream = value;
        }

        /// <summary>
        /// Disposes whatever stream is held, including one supplied by the caller.
        /// </summary>
        public void Dispose()
        {
            _stream?.Dispose();
        }
    }
}
