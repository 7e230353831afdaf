/*
 * Owner callbacks: refresh the expanded-band flag and begin or end a column update.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IBandesAutorisationVMOwner
{
    void UpdateHasBandeExpanded();

    void ColumnsBeginUpdate();

    void ColumnsEndUpdate();
}
