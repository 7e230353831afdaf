/*
 * Maps a connection type to the BaseDeDonnee subclass that serves it, carrying the base name
 * through; three CData kinds get dedicated subclasses and every other value falls back to the
 * plain BaseDeDonnee.
 */
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.BI.Helper
{
    public static class BaseDeDonneeHelper
    {

        public static BaseDeDonnee CreerBaseDeDonneeSelonTypeConnexion(string nomMyBase, EnumConnexion typeConnexion) {
            switch (typeConnexion)
            {
                case EnumConnexion.CDataConnectRest:
                    return new BaseDeDonneeCDataRest(nomMyBase, typeConnexion);
                case EnumConnexion.CDataConnectCloud:
                    // Unlike the other two CData cases, this constructor receives only the name,
                    // not the connection type.
                    return new BaseDeDonneeCDataConnectCloud(nomMyBase);
                case EnumConnexion.CDataOData:
                    return new BaseDeDonneeCDataOdata(nomMyBase, typeConnexion);
                default:
                    return new BaseDeDonnee(nomMyBase, typeConnexion);
            }
        }
    }
}
