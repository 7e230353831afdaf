/*
 * Contract for a shared item view model that adds lock state (locked, locked for others), the
 * logged-in user's right, and operations to lock, unlock and refresh the locking.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

namespace IxbeRix.RUI.VueModele.Interface
{
    public interface IPartageVM : IAccesVM, INom
    {
        bool IsVerrouilled { get; }

        EnumDroit DroitUtilisateurLogued { get; set; }

        bool IsVerrouilleForOthers { get; }

        void VerrouillerItem();

        void DeverrouillerItem();

        void MettreAJourVerrouillage();
    }
}
