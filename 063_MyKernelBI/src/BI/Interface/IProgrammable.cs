/*
 * A program item that can be saved, identified, named and copied, with a description and an
 * EnumTypeProgramme kind.
 */
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.BI.BI.Interface
{
    public interface IProgrammable : IEnregistrable, IIdentifiable, INom, ICopyable
    {
        string Description { get; }
        EnumTypeProgramme TypeProgramme { get; }
    }
}
