using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// La forme courte que le moteur du Builder (031) appelle : une cellule sans enregistrement ni série, avec au plus une
/// alerte, écrite depuis ses appelants.
/// </summary>
public sealed partial class CelluleTableur
{
    public CelluleTableur(IReadOnlyFormat format, object valeur, string masque, EnumDisposition? disposition, IAlerte alerte)
        : this(null, format, valeur, masque, disposition, alerte == null ? null : new[] { alerte }, null, false, false)
    {
    }
}
