/*
 * Contravariant contract that receives a value of type T through UpdateValue.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IActionUpdatable<in T>
{
    void UpdateValue(T t);
}
