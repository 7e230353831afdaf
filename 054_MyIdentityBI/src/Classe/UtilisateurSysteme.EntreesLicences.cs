/*
 * Lists the licence changes that keep a system user in line with its groups. A liberation entry is
 * yielded for each held category whose group the user no longer has. An attribution entry is
 * yielded for each account category the user has a group for but no licence yet. Both are lazy
 * iterators, so the checks run again against the current state on each enumeration.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using System;
using System.Collections.Generic;


namespace MyIdentity.BI.Classe
{
    public sealed partial class UtilisateurSysteme : IUtilisateurLicence
    {
        private IEnumerable<EntreeLiberationLicenceDTO> EntreesLibererLicences
        {
            get
            {
                Func<EnumLicence, bool, string, EntreeLiberationLicenceDTO> creerEntreeLiberationLicence = CreateLiberationEntry;

                foreach (CategorieUtilisateurSysteme categoryUserSystem in Categories)
                    if (!HasGroupeOf(categoryUserSystem.Categorie))
                        yield return creerEntreeLiberationLicence(categoryUserSystem.Categorie.Type, categoryUserSystem.Categorie.IsRent, categoryUserSystem.IdLicence);
            }
        }

        private IEnumerable<EntreeAttributionLicenceDTO> EntreeAttributionLicences
        {
            get
            {
                Func<EnumLicence, bool, bool, string, EntreeAttributionLicenceDTO> creerEntreeAttributionLicence = CreateAttributionEntry;

                // Inside counts as true for any value other than EnumInside.Non.
                foreach (CategorieSysteme categorySystem in Account.CategoriesSystemes)
                    if (!HasLicenceCategory(categorySystem) && HasGroupeOf(categorySystem))
                        yield return creerEntreeAttributionLicence(categorySystem.Type, categorySystem.IsRent, categorySystem.Inside != EnumInside.Non, categorySystem.InsideEditorKey);
            }
        }
    }
}
