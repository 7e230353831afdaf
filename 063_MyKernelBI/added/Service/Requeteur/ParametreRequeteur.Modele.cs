using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class ParametreRequeteurExcel
    {
        private readonly ModeleFichier _modele;
    }

    public sealed partial class ParametreRequeteurTexte
    {
        private readonly ModeleFichier _modele;
    }

    public sealed partial class ParametreRequeteurWebService
    {
        private readonly ModeleFichier _modele;
    }
}
