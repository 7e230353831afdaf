/*
 * An identifiable model that lists the models it uses and enumerates its quality fields.
 */
using GalroVik.FW.Interface;
using System.Collections.Generic;


namespace MyKernel.BI.BI.Interface
{
    public interface IModeleRang : IIdentifiable
    {
        IEnumerable<IModeleRang> ModelesUtilised { get; }
        IEnumerable<IChampQualite> EnumererChampQualites { get; }
    }

}
