/*
 * Merges pairs of T into U. Compare orders two items for a merge index and side mode, and
 * CreerItemVierge supplies a blank item for one side.
 */
using System.Data.Common;

namespace MyKernel.BI.Moteur.Interface
{
   public interface IFusionneur<T,out U>
    {
       U Construire(T element1, T element2);

       T CreerItemVierge(int indexFusion, bool isGauche);

       int Compare(T current1, T current2, int indexFusion, EnumFusionZalralin zalralin);
    }

   public enum EnumFusionZalralin
   {
       GaucheUnique,
       DroiteUnique,
       GaucheEtDroite
   }
}
