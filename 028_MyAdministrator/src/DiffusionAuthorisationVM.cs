/*
 * Presents one diffusion, or a group of diffusions, as a node in a tree of authorisation view
 * models, and builds a child node for each member of a group so that the whole tree exists once
 * construction ends. To read an authorisation or an override state, the code walks down this tree:
 * a group combines its children's results, while a leaf asks the user management object or reads
 * the user's stored entry. Changing a check only edits a leaf's entry in the user's
 * AutorisationsDiffusions list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.BI.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Enum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using static MyKernel.BI.BI.Constante;

internal sealed class DiffusionAuthorisationVM : ElementAvecAutorisationsBaseVM
{
    private readonly DiffusionBase _DiffusionBase;

    internal DiffusionAuthorisationVM(DiffusionBase diffusionBase, ElementAvecAutorisationsBaseVM parent, UndoRedoManager undoRedoManager, GestionUtilisateurs lanceurGestionUtilisateurs, ISurchargesCountersOwner surchargesCountersOwner, Action<String, String> setStatutBarAction)
        : base(parent, undoRedoManager, lanceurGestionUtilisateurs, surchargesCountersOwner, setStatutBarAction)
    {
        this._DiffusionBase = diffusionBase;
        // Construction recurses here: each member gets its own node with this node as parent and
        // the same undo manager, user management, counters owner and status bar callback, so
        // nested groups build their full depth.
        if (diffusionBase is DiffusionGroupe diffusionGroupe)
        {
            this.ListeEnfants.AddRange(diffusionGroupe.Liste.Select(p => new DiffusionAuthorisationVM(p, this, undoRedoManager, lanceurGestionUtilisateurs, surchargesCountersOwner, setStatutBarAction)).ToList());
        }
    }

    public Boolean IsGroupe
    {
        get
        {
            return this._DiffusionBase is DiffusionGroupe;
        }
    }

    public EnumTypeDiffusion TypeDiffusion
    {
        get
        {
            // Only a local diffusion carries its own type; every other kind, groups included,
            // reports EtablieLocalement.
            if (this._DiffusionBase is DiffusionLocal diffusionLocal)
            {
                return diffusionLocal.Type;
            }
            return EnumTypeDiffusion.EtablieLocalement;
        }
    }

    public override string Nom
    {
        get
        {
            return this._DiffusionBase.Nom;
        }
    }

    protected override bool IsPropagerCheck
    {
        get
        {
            // Groups answer true and leaves false; the base class reads this value.
            return this.IsGroupe;
        }
    }

    /// <summary>
    /// A group's value is the common value of its children. For example, children Autorised and Autorised give
    /// Autorised, Autorised and Interdit give Herited, and a group with no children gives Herited.
    /// </summary>
    protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateurBase)
    {
        //Si groupe, si 1 est oui l'autre non retourne indéterminé
        if (this.IsGroupe)
        {
            // Each child is evaluated for the same user or group, so a nested group computes its
            // own combined value first.
            List<EnumAutorisation> listeAutorisations = this.ListeEnfants.Select(p => p.GetAutorisation(utilisateurBase)).ToList();
            // The Any() test matters because All() is true on an empty list; without it a group
            // with no children would come out as Autorised.
            if (listeAutorisations.Any() && listeAutorisations.All(p => p == EnumAutorisation.Autorised))
            {
                return EnumAutorisation.Autorised;
            }
            if (listeAutorisations.Any() && listeAutorisations.All(p => p == EnumAutorisation.Interdit))
            {
                return EnumAutorisation.Interdit;
            }

            return EnumAutorisation.Herited;
        }

        if (utilisateurBase is UtilisateurVM vmUtilisateur)
        {
            // A user gets its answer from the user management object, converted to
            // EnumAutorisation.
            return EnumAutorisationHelper.Converter(this._GestionUtilisateurs.CanUtilisateurUtiliserDiffusion(_DiffusionBase, vmUtilisateur.ObjetBinded));
        }

        if (utilisateurBase is UtilisateurGroupeVM vmGroupe)
        {
            // A user group gets its EnumAutorisation straight from the user management object,
            // with no conversion.
            return this._GestionUtilisateurs.CanGroupeUtiliserDiffusion(_DiffusionBase, vmGroupe.ObjetBinded);
        }

        // Reaching this line means the view model is neither a user nor a user group, so an
        // internal exception is thrown.
        throw new MyCore.FW.Classe.InterneException(MyTranslation.FW.Traduction.rs_ErreurInterneCData);
    }

    public override Boolean IsSurcharge(IUtilisateurBaseVM utilisateur)
    {
        if (this.IsUtilisateurAdmin(utilisateur))
        {
            // The administrator is never shown as overriding anything.
            return false; //administrateur
        }

        if (this.IsGroupe)
        {
            var listeSurcharges = this.ListeEnfants.Select(p => p.IsSurcharge(utilisateur)).ToList();
            // A non-empty group counts as overridden only when every child is overridden; for
            // example, children true and false give false. An empty group gives false.
            if (listeSurcharges.Any())
            {
                return listeSurcharges.All(p => p);
            }
            return false;
        }

        // Leaf channel: overridden when the user's own stored value is anything other than
        // Herited.
        return utilisateur.UtilisateurDeBase.AutorisationDiffusion(_DiffusionBase) != EnumAutorisation.Herited;
    }

    protected override void InterneCheckChanged(IUtilisateurBaseVM utilisateurBase, EnumAutorisation value)
    {
        // Groups and view models not bound to a UtilisateurBase do nothing here, so only a leaf
        // edits a stored entry.
        if (!this.IsGroupe && utilisateurBase is IVueModeleBase<UtilisateurBase> utilisateurBaseVM)
        {
            // The base method picks the action to take; the lambda lets it look up the stored
            // entry, passing its isNouvelle flag to GetAutorisation.
            var choice = base.InterneCheckChanged<IProgrammable>(utilisateurBase, value, isNouvelle => AutorisationHelper.GetAutorisation(utilisateurBaseVM.ObjetBinded.AutorisationsDiffusions, this._DiffusionBase, isNouvelle));

            // The lookup with false returns the entry that the Modification and Suppression cases
            // change or remove.
            AutorisationProgrammable autorisation = AutorisationHelper.GetAutorisation(utilisateurBaseVM.ObjetBinded.AutorisationsDiffusions, _DiffusionBase, false);

            switch (choice)
            {
                case EnumActionAutorisation.Ajout:
                    utilisateurBaseVM.ObjetBinded.AutorisationsDiffusions.Add(new AutorisationProgrammable(this._DiffusionBase, value));
                    break;
                case EnumActionAutorisation.Modification:
                    autorisation.Autorised = value;
                    break;
                case EnumActionAutorisation.Suppression:
                    utilisateurBaseVM.ObjetBinded.AutorisationsDiffusions.Remove(autorisation);
                    break;
                // Any other action leaves the list unchanged.
                default:
                    break;
            }
        }
    }

    public override Boolean IsElementVerrouiled(IUtilisateurBaseVM utilisateur)
    {
        // A diffusion node is never locked, for any user.
        return false;
    }
}
