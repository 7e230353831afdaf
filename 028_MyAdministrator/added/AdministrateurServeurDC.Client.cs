using MyAdministrator.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class AdministrateurServeurDC
    {
        /// <summary>The server's serialisation client, set by InitializeServices.</summary>
        public ServiceSerialisationClient ClientSerialisation => _serviceSerialisation;
    }
}
