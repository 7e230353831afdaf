/*
 * Captures map colouring settings as an undoable action for up to two map field properties: the
 * colour field's scale (gradient flag, main colour, colour list, threshold settings) and the size
 * field's representation and marker colour. The constructor snapshots each property's current
 * values and the values held by the colour scale view model. Do writes the new set onto the same
 * property objects, undo writes the old set back, and InternalIsUtile reports whether any captured
 * value differs. A field given as null leaves its part unset, and every later branch skips it.
 */
using MyBuilder.BI.BI.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CouleursCarteUndoRedo : UndoRedoBase
{
    /// <summary>
    /// Property object of the colour field; it stays null when no colour field was given, and that
    /// turns off every colour-scale branch below.
    /// </summary>
    private readonly ProprieteChampCarte? _oldProprieteChampCarte;
    private readonly bool _oldIsCouleursDegradees;
    private readonly CouleurNuancier _oldCouleurPrincipale;
    private readonly bool _oldIsCouleurPourMax;
    private readonly List<CouleurNuancier> _oldLesCouleurs;
    private readonly bool _oldIsSeuilAuto;
    private readonly int _oldNombreCouleur;
    private readonly bool _oldIsSeuilPource;
    private readonly List<double> _oldLesSeuils;

    private readonly bool _newIsCouleursDegradees;
    private readonly CouleurNuancier _newCouleurPrincipale;
    private readonly bool _newIsCouleurPourMax;
    private readonly List<CouleurNuancier> _newLesCouleurs;
    private readonly bool _newIsSeuilAuto;
    private readonly int _newNombreCouleur;
    private readonly bool _newIsSeuilPource;
    private readonly List<double> _newLesSeuils;

    /// <summary>
    /// Property object of the size field; null when no size field was given, which skips the
    /// representation and marker branches.
    /// </summary>
    private readonly ProprieteChampCarte? _oldProprieteTailleChampCarte;
    private readonly EnumRepresentationCarte _oldRepresentationCarte;
    private readonly CouleurNuancier _oldCouleurMarqueur;

    private readonly EnumRepresentationCarte _newRepresentationCarte;
    private readonly CouleurNuancier _newCouleurMarqueur;

    internal CouleursCarteUndoRedo(ColorScaleViewModel carteVM, ChampReportCenter? oldChampCouleurChampCarte, ChampReportCenter? oldChampTailleChampCarte)
    {
        if (oldChampCouleurChampCarte != null)
        {
            _oldProprieteChampCarte = oldChampCouleurChampCarte.ProprieteChampCarte;
            _oldIsCouleursDegradees = _oldProprieteChampCarte.IsCouleurDegraded;
            _oldCouleurPrincipale = _oldProprieteChampCarte.CouleurPrincipale;
            _oldIsCouleurPourMax = _oldProprieteChampCarte.IsCouleurPourMax;
            // ToList builds separate lists, so the before state is not the same list instance as
            // the property's current collection.
            _oldLesCouleurs = _oldProprieteChampCarte.Couleurs.ToList();
            _oldIsSeuilAuto = _oldProprieteChampCarte.IsSeuilAuto;
            _oldNombreCouleur = _oldProprieteChampCarte.NombreCouleurs;
            _oldIsSeuilPource = _oldProprieteChampCarte.IsSeuilPourcent;
            _oldLesSeuils = _oldProprieteChampCarte.Seuils.ToList();

            _newIsCouleursDegradees = carteVM.IsCouleurDegraded;
            _newCouleurPrincipale = Cloneur.Cloner(carteVM.CouleurPrincipale.ObjetBinded);
            _newIsCouleurPourMax = carteVM.IsCouleurPourMax;
            // One colour per threshold row of the view model, including the last row.
            _newLesCouleurs = carteVM.SeuilsCouleurs.Select(x => x.CouleurNuancierItem).ToList();
            _newIsSeuilAuto = carteVM.IsSeuilAuto;
            _newNombreCouleur = carteVM.NombreCouleurs;
            _newIsSeuilPource = carteVM.IsSeuilPourcent;
            // Thresholds come from the rows returned by SaufDernier, keeping only rows that are
            // not editable, and a missing value reads as 0. For example, non-editable rows holding
            // 10 and null give [10, 0].
            _newLesSeuils = carteVM.SeuilsCouleurs.SaufDernier().Where(x => !x.IsEditable).Select(x => x.Seuil.GetValueOrDefault()).ToList();
        }

        if (oldChampTailleChampCarte != null)
        {
            _oldProprieteTailleChampCarte = oldChampTailleChampCarte.ProprieteChampCarte;
            _oldRepresentationCarte = _oldProprieteTailleChampCarte.RepresentationCarte;
            _oldCouleurMarqueur = _oldProprieteTailleChampCarte.CouleurMarqueur;

            // Any non-bubble choice is stored as a marker.
            _newRepresentationCarte = carteVM.IsBulle ? EnumRepresentationCarte.Bulle : EnumRepresentationCarte.Marqueur;
            _newCouleurMarqueur = Cloneur.Cloner(carteVM.CouleurMarqueur.ObjetBinded);
        }
    }

    protected override void InternalDo()
    {
        // Writes onto the property objects captured at construction, so the changes reach the
        // fields that were passed in; the list fields are assigned as they are, and the property
        // then holds those list instances.
        if (_oldProprieteChampCarte is not null)
        {
            _oldProprieteChampCarte.IsCouleurDegraded = _newIsCouleursDegradees;
            _oldProprieteChampCarte.CouleurPrincipale = _newCouleurPrincipale;
            _oldProprieteChampCarte.IsCouleurPourMax = _newIsCouleurPourMax;
            _oldProprieteChampCarte.Couleurs = _newLesCouleurs;
            _oldProprieteChampCarte.IsSeuilAuto = _newIsSeuilAuto;
            _oldProprieteChampCarte.NombreCouleurs = _newNombreCouleur;
            _oldProprieteChampCarte.IsSeuilPourcent = _newIsSeuilPource;
            _oldProprieteChampCarte.Seuils = _newLesSeuils;
        }

        if (_oldProprieteTailleChampCarte is not null)
        {
            _oldProprieteTailleChampCarte.RepresentationCarte = _newRepresentationCarte;
            _oldProprieteTailleChampCarte.CouleurMarqueur = _newCouleurMarqueur;
        }
    }

    protected override void InternalUnDo()
    {
        if (_oldProprieteChampCarte is not null)
        {
            _oldProprieteChampCarte.IsCouleurDegraded = _oldIsCouleursDegradees;
            _oldProprieteChampCarte.CouleurPrincipale = _oldCouleurPrincipale;
            _oldProprieteChampCarte.IsCouleurPourMax = _oldIsCouleurPourMax;
            _oldProprieteChampCarte.Couleurs = _oldLesCouleurs;
            _oldProprieteChampCarte.IsSeuilAuto = _oldIsSeuilAuto;
            _oldProprieteChampCarte.NombreCouleurs = _oldNombreCouleur;
            _oldProprieteChampCarte.IsSeuilPourcent = _oldIsSeuilPource;
            _oldProprieteChampCarte.Seuils = _oldLesSeuils;
        }

        if (_oldProprieteTailleChampCarte is not null)
        {
            _oldProprieteTailleChampCarte.RepresentationCarte = _oldRepresentationCarte;
            _oldProprieteTailleChampCarte.CouleurMarqueur = _oldCouleurMarqueur;
        }
    }

    /// <summary>
    /// Returns true at the first difference found, checking the colour scale first and then the
    /// size field.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_oldProprieteChampCarte is not null)
        {
            if (_oldIsCouleursDegradees != _newIsCouleursDegradees)
            {
                return true;
            }

            // The main colours and the marker colours are compared with Equals, not by reference.
            if (!_oldCouleurPrincipale.Equals(_newCouleurPrincipale))
            {
                return true;
            }


            if (_oldIsCouleurPourMax != _newIsCouleurPourMax)
            {
                return true;
            }

            // Colour lists are compared through their Identifiant values only, so two colours with
            // the same identifier count as equal.
            if (!_oldLesCouleurs.Select(x => x.Identifiant).ToList().AreListPareil(_newLesCouleurs.Select(x => x.Identifiant).ToList()))
            {
                return true;
            }

            if (_oldIsSeuilAuto != _newIsSeuilAuto)
            {
                return true;
            }

            if (_oldNombreCouleur != _newNombreCouleur)
            {
                return true;
            }

            if (_oldIsSeuilPource != _newIsSeuilPource)
            {
                return true;
            }

            // Threshold values are compared after the null-to-0 mapping applied in the
            // constructor.
            if (!_oldLesSeuils.AreListPareil(_newLesSeuils))
            {
                return true;
            }
        }
        if (_oldProprieteTailleChampCarte is not null)
        {
            if (_oldRepresentationCarte != _newRepresentationCarte)
            {
                return true;
            }

            if (!_oldCouleurMarqueur.Equals(_newCouleurMarqueur))
            {
                return true;
            }
        }

        // Reached when neither field was given or when every compared value matches.
        return false;
    }

    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_ModificationCouleursCarte;
    }
}
