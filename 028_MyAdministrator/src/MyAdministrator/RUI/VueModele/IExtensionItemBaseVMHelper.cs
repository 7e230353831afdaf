/*
 * Classifies business objects into EnumTypeItemExtensionVM values and counts extension items in a
 * tree of IExtensionItemBaseVM. ObjetBIToTypeItem picks the item type from the object's runtime
 * class, and IsDossier tells which types act as containers. CountItemIsInExtension uses IsDossier
 * to count only non-container items flagged IsInExtension, at every depth.
 */
using MyIdentity.BI.MyEnum;
using System;
using System.Collections.Generic;

namespace MyAdministrator.RUI.VueModele
{
    public static class IExtensionItemBaseVMHelper
    {
        public static EnumTypeItemExtensionVM ObjetBIToTypeItem(object itemBI)
        {
            // Cases are tested in order and the first matching type wins; null and unlisted types
            // reach default and throw NotSupportedException.
            switch(itemBI)
            {
                case MyKernel.BI.BI.Classe.ConnexionBase _:
                    // A connection maps to ConnexionDW when IsDatawarehouse is set, otherwise to
                    // Connexion.
                    if (((MyKernel.BI.BI.Classe.ConnexionBase)itemBI).IsDatawarehouse)
                        return EnumTypeItemExtensionVM.ConnexionDW;
                    return EnumTypeItemExtensionVM.Connexion;
                case MyKernel.BI.BI.Classe.Dossier _:
                    return EnumTypeItemExtensionVM.DossierModele;
                case MyKernel.BI.BI.Classe.Modele _:
                    return EnumTypeItemExtensionVM.Modele;
                case VelmeRex.BI.Classe.DashboardGroupe _:
                    return EnumTypeItemExtensionVM.DossierDasboard;
                case VelmeRex.BI.Classe.Dashboard _:
                    return EnumTypeItemExtensionVM.Dashboard;
                case MyMessenger.BI.BI.Classe.DiffusionBase _:
                    // DiffusionGroupe is checked inside the DiffusionBase case, so it maps to
                    // DossierDiffusion and any other diffusion maps to Diffusion.
                    if (itemBI is MyMessenger.BI.BI.Classe.DiffusionGroupe)
                        return EnumTypeItemExtensionVM.DossierDiffusion;
                    return EnumTypeItemExtensionVM.Diffusion;
                case MyKernel.BI.BI.Classe.ProgrammeEtl _:
                    return EnumTypeItemExtensionVM.Etl;
                case MyKernel.BI.BI.Classe.Programmation _:
                    return EnumTypeItemExtensionVM.Programmation;
                case MyKernel.BI.Securite.Classe.UtilisateurGroupe _:
                    return EnumTypeItemExtensionVM.GroupeDUtilisateur;
                default:
                    throw new NotSupportedException();
            }
        }

        public static bool ObjetBIIsPublic(object itemBI)
        {
            if (itemBI is MyMessenger.BI.BI.Classe.DiffusionBase)
            {
                // Only a DiffusionCenterBE can be public; other diffusions and all non-diffusion
                // objects give false.
                return (itemBI as MyMessenger.BI.BI.Classe.DiffusionCenterBE)?.IsDiffusionPublic ?? false;
            }
            return false;
        }

        public static bool IsDossier(this EnumTypeItemExtensionVM type)
        {
            switch (type)
            {
                case EnumTypeItemExtensionVM.DossierDiffusion:
                case EnumTypeItemExtensionVM.DossierModele:
                case EnumTypeItemExtensionVM.DossierDasboard:
                // Connection types count as containers here too, so they are left out of
                // CountItemIsInExtension totals.
                case EnumTypeItemExtensionVM.ConnexionDW:
                case EnumTypeItemExtensionVM.Connexion:
                    return true;
                default: return false;
            }
        }

        public static int CountItemIsInExtension(this IEnumerable<IExtensionItemBaseVM> liste)
        {
            int count = 0;
            foreach (var tempVM in liste)
            {
                // Containers are never counted themselves, but their children are always searched.
                // For example, a folder flagged IsInExtension that holds two flagged dashboards
                // counts 2.
                if (!tempVM.TypeItem.IsDossier() && tempVM.IsInExtension)
                    count++;
                count += tempVM.Enfants.CountItemIsInExtension();
            }
            return count;
        }
    }
}
