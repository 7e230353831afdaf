/*
 * Extends the commercial licence check of an extension item so that the item also counts as
 * invalid when _modelesExtensionNonActive holds any model, and its messages then name those
 * models. A non-empty message from the base class always wins; the extension text is built only
 * when the base message is empty.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Localisation;
using MyKernel.FW.Classe.MyLocale;
using MyKernel.FW.MyTranslation;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using System;
using System.Collections.Generic;

sealed partial class ExtensionLicenceVM : ItemExtensionVM
{
    private readonly IxbeRix.RUI.VueModele.Interface.ModeleExecutionETLVM _vm;
    private readonly List<global::MyKernel.BI.BI.Classe.Modele> _modelesExtensionNonActive;
    public override bool IsLicenceCommercialeInvalide => base.IsLicenceCommercialeInvalide || _modelesExtensionNonActive.Count > 0;

    public override string MessageLicenceCommercialeInvalide
    {
        get
        {
            var result = base.MessageLicenceCommercialeInvalide;
            // Example: with an empty base message and two inactive models, the result is one
            // header line naming this item, then two lines, each giving a model's full name, its
            // extension name and that extension's contact details.
            if (string.IsNullOrEmpty(result) && _modelesExtensionNonActive.Count > 0)
            {
                result = string.Format(MyTranslation.FW.Traduction.rs_Modele0UtiliseModelesSuivantSousExtensionNonActive, _GetNom());
                foreach (var modele in _modelesExtensionNonActive)
                {
                    result += Environment.NewLine;
                    result += string.Format(MyTranslation.FW.Traduction.rs_Modele0DeLExtension1Contact2, modele.NomComplet, modele.InfoExtension.NomExtension, modele.InfoExtension.CoordonneesContactExtension);
                }
            }
            return result;
        }
    }

    public override string MessageLicenceCommercialeInvalideReduit
    {
        get
        {
            var result = base.MessageLicenceCommercialeInvalideReduit;
            // Unlike the full message, the reduced one keeps only the header that names this item,
            // without the per-model lines.
            if (string.IsNullOrEmpty(result) && _modelesExtensionNonActive.Count > 0)
            {
                result = string.Format(MyTranslation.FW.Traduction.rs_Modele0UtiliseModelesSuivantSousExtensionNonActive, _GetNom());
            }
            return result;
        }
    }
}
