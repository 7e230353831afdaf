/*
 * Access rights with explicit values from 0 to 3, rising from Aucun to Proprietaire.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumDroit
    {
        Aucun = 0,
        Lecture = 1,
        Modification = 2,
        Proprietaire = 3
    }
}
