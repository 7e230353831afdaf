using System.IO;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// Stream d'un flux mémoire qui dispose d'un nom
    /// Ce dernier sert notamment lors de la signature
    /// électronique pour donner un nom à l'image si on
    /// passe par un mémoryStream
    /// </summary>
    public sealed class StreamNommable : MemoryStream
    {
        private readonly string nom;

        public StreamNommable(string nom)
        {
            this.nom = nom;
        }

        public string NomStream => nom;
    }
}
