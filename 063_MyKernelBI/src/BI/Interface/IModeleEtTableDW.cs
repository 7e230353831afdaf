/*
 * A field owner with an identifier that can add a base field under a group parent and remove it
 * again.
 */
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Interface;


namespace MyKernel.BI.BI.Interface
{
    public interface IModeleEtTableDW : IChampOwner, IIdentifiable
    {
        void AjouterChampBase(ChampBase champ, ChampGroupe parent, int index = -1);
        void RetirerChampBase(ChampBase champ);
    }
}
