/*
 * Represents one product option as a row in the authorisation grid and reads and writes each
 * user's or group's permission for that option. InnerGetAutorisation reads the current right from
 * the user management service, and InterneCheckChanged writes a checked value back to the
 * underlying user. MettreAJourLigneEtParents refreshes the sibling rows when the Administration
 * option changes, because granting that option also grants UniteDeProduction.
 */
using System;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Service;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class ProduitOptionAutorisationVM : ElementAvecAutorisationsBaseVM
{
    private readonly EnumProduitsOptions _Value;

    internal ProduitOptionAutorisationVM(ElementAvecAutorisationsBaseVM? parent, UndoRedoManager? undoRedoManager, GestionUtilisateurs gestionUtilisateurs, EnumProduitsOptions value, ISurchargesCountersOwner surchargesCountersOwner, Action<string, string>? verifierTotParent = null) : base(parent, undoRedoManager, gestionUtilisateurs, surchargesCountersOwner, verifierTotParent)
    {
        _Value = value;
    }

    public override string Nom => _Value.GetLibelle();
    protected override bool IsPropagerCheck => false;

    protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateur)
    {
        if (utilisateur is UtilisateurVM utilisateurVM)
        {
            return EnumAutorisationHelper.Converter(_GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(_Value, utilisateurVM.ObjetBinded));
        }

        if (utilisateur is UtilisateurGroupeVM groupeVM)
        {
            return _GestionUtilisateurs.CanGroupeUtiliserProduitOption(_Value, groupeVM.ObjetBinded).Converter();
        }

        // Only UtilisateurVM and UtilisateurGroupeVM are handled, and any other implementation
        // throws.
        throw new MyCore.FW.Classe.InterneException("Pas trouvé");
    }

    public override bool IsSurcharge(IUtilisateurBaseVM utilisateur)
    {
        if (IsUtilisateurAdmin(utilisateur))
        {
            // Admin est toujours en surcharge
            return false; // Sera reconstitué par le Check
        }

        // A non-admin has an override when its own authorisation for this option is set, whether
        // to true or to false; null means no override is set.
        return utilisateur.UtilisateurDeBase.AutorisationProduit(_Value).HasValue;
    }

    protected override void InterneCheckChanged(IUtilisateurBaseVM element, EnumAutorisation check)
    {
        if (element is IVueModeleBase<UtilisateurBase> vue)
        {
            if (IsSurcharge(element) || element.IsGroupeBase) // On supprime toujours la surcharge pour un groupe de base (cf. MyDatashare : supprimé le 2023-07-07)
            {
                // Choosing RienFaire on an overridden entry or on a base group clears the stored
                // value to null and stops there. On an entry with no override, RienFaire does
                // nothing.
                if (check == EnumAutorisation.RienFaire)
                {
                    vue.ObjetBinded.SetAutorisationProduit(_Value, null);
                    return;
                }
            }

            if (check != EnumAutorisation.RienFaire)
            {
                vue.ObjetBinded.SetAutorisationProduit(_Value, check.ConverterBack());
                // Granting Administration also grants UniteDeProduction, while revoking it leaves
                // UniteDeProduction unchanged.
                if (_Value == EnumProduitsOptions.Administration && check.ConverterBack())
                {
                    vue.ObjetBinded.SetAutorisationProduit(EnumProduitsOptions.UniteDeProduction, true);
                }
            }
        }
    }

    protected override void MettreAJourLigneEtParents(IUtilisateurBaseVM element)
    {
        base.MettreAJourLigneEtParents(element);

        if (_Value == EnumProduitsOptions.Administration)
        {
            // Because an Administration grant can also change UniteDeProduction, every row under
            // the parent is refreshed for this element, so the parent must be non-null for this
            // option.
            _Parent!.ListeEnfants.ForEach(elementVM => elementVM.MettreAJourLigne(element.ToEnumerable()));
        }
    }
}
