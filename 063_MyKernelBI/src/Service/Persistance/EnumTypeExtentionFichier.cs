/*
 * Three file extension kinds, Donnee, Droit and ETL, valued 0 to 2.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System.ServiceModel;

namespace MyKernel.BI.Service.Persistance
{
    public enum EnumTypeExtentionFichier
    {
        Donnee,
        Droit,
        ETL
    }
}
