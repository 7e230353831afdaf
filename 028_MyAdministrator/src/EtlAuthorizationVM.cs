/*
 * Shows and edits the authorization that users and groups hold on one ETL program, as an element
 * of the base authorization grid. InnerGetAutorisation reads the effective right through the
 * user-management service, with a different call for a user than for a group. IsSurcharge reports
 * a non-admin user as overridden whenever their computed ETL right is anything but Interdit.
 * InterneCheckChanged turns a check change into adding, updating or removing an
 * AutorisationProgrammable in the bound object's AutorisationsEtl list. The program passed to the
 * constructor is the one every member reads and writes against.
 */
using System;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

#region EtlAuthorizationVM

internal sealed class EtlAuthorizationVM : ElementAvecAutorisationsBaseVM
{
    #region Constructeur

    internal EtlAuthorizationVM(ProgrammeEtl programmeEtl, ElementAvecAutorisationsBaseVM elementParent,
        MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager, MyKernel.BI.BI.Classe.GestionUtilisateurs gestionUtilisateurs,
        ISurchargesCountersOwner surchargesOwner,
        Action<string, string> actionSurchargeVisible)
        : base(elementParent, undoRedoManager, gestionUtilisateurs, surchargesOwner,
            actionSurchargeVisible)
    {
        _programmeEtl = programmeEtl;
    }

    #endregion

    #region Properties

    private readonly ProgrammeEtl _programmeEtl;

    public override string Nom
    {
        get { return _programmeEtl.Nom; }
    }

    protected override bool IsPropagerCheck => false;

    #endregion

    #region Methods

    /// <summary>
    /// The user call's result goes through EnumAutorisationHelper.Converter, while the group call
    /// already returns an EnumAutorisation and is passed back as is.
    /// </summary>
    protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateur)
    {
        var utilisateurVM = utilisateur as UtilisateurVM;
        if (utilisateurVM != null)
        {
            return EnumAutorisationHelper.Converter(_GestionUtilisateurs
                .CanUtilisateurUtiliserEtl(_programmeEtl, utilisateurVM.ObjetBinded));
        }

        var groupeVM = utilisateur as UtilisateurGroupeVM;
        if (groupeVM != null)
        {
            return _GestionUtilisateurs.CanGroupeUtiliserEtl(_programmeEtl, groupeVM.ObjetBinded);
        }

        // Any IUtilisateurBaseVM that is neither a UtilisateurVM nor a UtilisateurGroupeVM ends
        // here, so a new kind of grid row must be added to these casts.
        throw new InterneException("Cas non géré, utilisateur VM n'est ni un utilisateur ni un groupe");
    }

    public override bool IsSurcharge(IUtilisateurBaseVM utilisateur)
    {
        // Admins are never reported as overridden, whatever their stored rights are.
        if (IsUtilisateurAdmin(utilisateur))
        {
            return false;
        }

        // Reads the right from UtilisateurDeBase, so any result other than Interdit counts as an
        // override.
        return GestionUtilisateursHelper.AutorisationEtl(utilisateur.UtilisateurDeBase, _programmeEtl) !=
               EnumAutorisation.Interdit;
    }

    /// <summary>
    /// Interns the check changed.
    /// </summary>
    /// <param name="utilisateurVM">The utilisateur VM.</param>
    /// <param name="autorisation">The autorisation.</param>
    protected override void InterneCheckChanged(IUtilisateurBaseVM utilisateurVM, EnumAutorisation autorisation)
    {
        var utilisateurVMAvecAutorisationEtl =
            utilisateurVM as IVueModeleBase<UtilisateurBase>;

        // Rows that do not bind a UtilisateurBase are ignored, and nothing is written for them.
        if (utilisateurVMAvecAutorisationEtl != null)
        {
            // The base overload picks the action, looking up the existing entry for this program
            // through the delegate with whichever isAutorise flag it needs.
            var result = InterneCheckChanged(utilisateurVM, autorisation,
                isAutorise => AutorisationHelper.GetAutorisation(
                    utilisateurVMAvecAutorisationEtl.ObjetBinded.AutorisationsEtl, _programmeEtl, isAutorise));

            // Fetched before the switch for the Modification and Suppression branches; the Ajout
            // branch does not use it.
            var autorisationProgrammable = AutorisationHelper.GetAutorisation(
                utilisateurVMAvecAutorisationEtl.ObjetBinded.AutorisationsEtl,
                _programmeEtl, false);

            switch (result)
            {
                case EnumActionAutorisation.Ajout:
                    utilisateurVMAvecAutorisationEtl.ObjetBinded.AutorisationsEtl.Add(
                        new AutorisationProgrammable(_programmeEtl, autorisation));
                    break;
                case EnumActionAutorisation.Modification:
                    // Updates the entry in place, so the list keeps the same object.
                    autorisationProgrammable.Autorised = autorisation;
                    break;
                case EnumActionAutorisation.Suppression:
                    utilisateurVMAvecAutorisationEtl.ObjetBinded.AutorisationsEtl.Remove(autorisationProgrammable);
                    break;
            }
        }
    }

    /// <summary>
    /// Determines whether the specified utilisateur is verouiled.
    /// </summary>
    /// <param name="utilisateur">The utilisateur.</param>
    /// <returns>
    ///   <c>true</c> if the specified utilisateur is verouiled; otherwise, <c>false</c>.
    /// </returns>
    public override bool IsElementVerrouiled(IUtilisateurBaseVM utilisateur)
    {
        // ETL entries are never locked for any user.
        return false;
    }

    #endregion
}

#endregion
