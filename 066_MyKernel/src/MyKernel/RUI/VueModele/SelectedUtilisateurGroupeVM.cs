/*
 * Represents a group in a user and group selection. It is built either from identity-provider
 * data, copying the name, the SID and the member SIDs, or from an existing UtilisateurGroupe,
 * optionally with inheritance info. Its overrides write the name, and the SID only for a provider
 * selection, onto a UtilisateurGroupe. They also look up an existing group by Identifiant, or
 * create a new group in a Projet and fill it the same way.
 */
using MyIdentityProvider.Abstraction.Classe;

namespace MyKernel.RUI.VueModele;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


/// <summary>
/// <para>
/// * SelectedUserGroupVM
/// </para>
/// Objectif : Représente un groupe sélectionné
/// </summary>

[DebuggerDisplay("Nom = {Nom}")]
public sealed partial class SelectedUtilisateurGroupeVM : SelectedUtilisateurBaseVM
{
    #region Attributs privés
    /// <summary>
    /// Inheritance info behind IsHerited; both public constructors start it as new Heritage(0), and
    /// only the internal constructor replaces it.
    /// </summary>
    private readonly Heritage _infoHeritage;

    private readonly List<string> _sidUtilisateurs;
    #endregion

    #region Propriétés
    public List<string> SidUtilisateurs => _sidUtilisateurs;

    #endregion

    #region Constructeurs
    public SelectedUtilisateurGroupeVM(bool isFromIdentityProvider, InfoGroupeIdentityProvider infoGroupe) : base(isFromIdentityProvider, infoGroupe.Nom, infoGroupe.Sid)
    {
        _infoHeritage = new(0);
        
        // ToList makes a new list, so later changes to infoGroupe.SidUtilisateurs are not seen
        // here.
        _sidUtilisateurs = infoGroupe.SidUtilisateurs.ToList();
    }

    /// <summary>
    /// Runs the UtilisateurGroupe constructor first, then overwrites the default Heritage it set.
    /// </summary>
    internal SelectedUtilisateurGroupeVM(UtilisateurGroupe utilisateurGroupe, Heritage heritage) : this(utilisateurGroupe)
    {
        _infoHeritage = heritage;
    }

    public SelectedUtilisateurGroupeVM(UtilisateurGroupe utilisateurGroupe) : base(utilisateurGroupe.IsAD, utilisateurGroupe.Nom, utilisateurGroupe.Identifiant)
    {
        _infoHeritage = new Heritage(0);

        // A group taken from an existing UtilisateurGroupe starts with no member SIDs.
        _sidUtilisateurs = new();
    }
    #endregion

    #region Methode
    public bool IsHerited => _infoHeritage.IsItemVerrouilled;

    public override void AffecterInformationsUtilisateurIdentityProvider(UtilisateurBase utilisateurBase)
    {
        // Any other UtilisateurBase type is left untouched.
        if (utilisateurBase is not UtilisateurGroupe utilisateurGroupe) return;

        utilisateurGroupe.Nom = Nom;

        // For a selection not from the identity provider, the target's Sid is kept as it was.
        if (IsFromIdentityProvider)
        {
            utilisateurGroupe.Sid = Identifiant;
        }
    }

    public override UtilisateurBase? GetUtilisateurBaseDeGestionUtilisateurSiExiste(GestionUtilisateurs gestionUtilisateurs) => gestionUtilisateurs.GetGroupeByIdentifiant(Identifiant);

    public override UtilisateurBase GenererNouvelUtilisateurBaseIdentityProviderFromSelection(Projet projet)
    {
        var utilisateurGroupe = new UtilisateurGroupe(projet, projet.GestionUtilisateurs);

        AffecterInformationsUtilisateurIdentityProvider(utilisateurGroupe);

        return utilisateurGroupe;
    }
    #endregion
}
