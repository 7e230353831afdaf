using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Interface
{
    /// <summary>
    /// Format modifiable d'une tranche de podium (Format, FormatPodiumCenter) : copiable et enregistrable.
    /// </summary>
    public interface IFormatPodium : IReadOnlyFormatPodium, ICopyable, IEnregistrable
    {
    }
}
