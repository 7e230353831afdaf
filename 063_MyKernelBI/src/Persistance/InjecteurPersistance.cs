/*
 * Starts dependency injection for the persistence layer by handing InjecteurDependance.Initialiser
 * an array of sixteen strings read from the resource table by numeric id.
 */
using System.Text;
using MyPersistance.FW.Persistance.Helper;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance;

namespace MyKernel.BI.Persistance
{
    public static class InjecteurPersistance
    {
        public static void Initialiser()
        {
            // The array keeps the order written here; each entry is the text StringResources
            // returns for that id.
            InjecteurDependance.Initialiser(new[]
            {
                StringResources.GetString(-2049173913),
                StringResources.GetString(-2049169119),
                StringResources.GetString(-2049167448),
                StringResources.GetString(-2049175324),
                StringResources.GetString(-2049168569),
                StringResources.GetString(-2049169576),
                StringResources.GetString(-2049136314),
                StringResources.GetString(-2049169764),
                StringResources.GetString(-2049169222),
                StringResources.GetString(-2049170118),
                StringResources.GetString(-2049172509),
                StringResources.GetString(-2049172608),
                StringResources.GetString(-2049164164),
                StringResources.GetString(-2049173731),
                StringResources.GetString(-2049158441),
                StringResources.GetString(-2049158464)
            });
        }
    }
}
