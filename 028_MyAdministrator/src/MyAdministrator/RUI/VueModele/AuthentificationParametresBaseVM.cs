/*
 * Generic base view model for authentication-parameter objects that also implements IReglesHolder.
 */
using MyKernel.BI.Authentification;

namespace MyAdministrator.RUI.VueModele
{
	public abstract class AuthentificationParametresBaseVM<T> : MyKernel.RUI.VueModele.VueModeleBase<T>, IReglesHolder where T:AuthentificationParametresBase
	{
        protected AuthentificationParametresBaseVM(T item) : base(item)
		{
		}
    }
}
