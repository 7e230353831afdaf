/*
 * Exposes a Champ as a named item whose type, qualification and identifier are read from the
 * wrapped value on each access, so a null value yields null for all three.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele
{
    public sealed class NommableChampVM : NommableValeurVM<Champ>
    {

        public NommableChampVM(Champ valeur, Func<Champ, string> getNom,
            ISelecteur selecteur) : base(valeur, getNom, selecteur)
        { }

        public EnumTypeComposeChampVM? Type
        {
            get
            {
                Champ champ = Valeur;
                if (champ == null)
                {
                    return null;
                }
                // Converting the type needs the field's localisation reference as well as its
                // type.
                return champ.Type.ConvertTypeToVM(Valeur.ReferentielLocalisation);
            }
        }

        public EnumQualification? Qualification
        {
            get
            {
                return Valeur?.Qualification;
            }
        }
        public string Identifiant
        {
            get
            {
                return Valeur?.Identifiant;
            }
        }
    }
}
