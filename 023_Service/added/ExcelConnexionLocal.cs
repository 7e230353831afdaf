using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyServer.Service.Classe
{
    /// <summary>
    /// Connexion à un classeur Excel local, telle que la nomment les notifications que reçoit le projet du serveur
    /// (ProjetServeur) : ni base de données ni entrepôt ; son contenu se charge par la persistance de la connexion.
    /// </summary>
    public sealed class ExcelConnexionLocal : ConnexionBase
    {
        public ExcelConnexionLocal() : this(null, null) { }

        public ExcelConnexionLocal(string nom, Dossier parent) : base(parent)
        {
            Nom = nom;
        }

        public override bool IsDatawarehouse => false;

        public override bool IsConnexionDatabase => false;

        public override ICopyable CreerInstance() => new ExcelConnexionLocal();
    }
}
