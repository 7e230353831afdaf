/*
 * Extends the folder, file name and location headers with a stream body, so one message carries
 * both a file's placement and its contents.
 */
using System.IO;
using System.ServiceModel;

namespace MyKernel.BI.Service.Streaming
{
    [MessageContract]
    public sealed class MyStreamMessage : MyMessageParametre
    {
        private Stream _stream;

        public MyStreamMessage()
        {
        }

        public MyStreamMessage(string nomDossier, string nomfichier, EnumEmplacementFichier emplacement, Stream stream) : base(nomDossier, nomfichier, emplacement)
        {
            Stream = stream;
        }

        [MessageBodyMember(Name = "Stream")]
        public Stream Stream
        {
            get => _stream;
            set => _stream = value;
        }
    }
}
