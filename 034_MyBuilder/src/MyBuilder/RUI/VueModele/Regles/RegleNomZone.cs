/*
 * Validates a zone name obtained from a delegate and records the result in IsRespected and
 * Description. Each failed check appends one translated message. When the rule is active, the name
 * must be non-empty, start with an underscore or a letter, and avoid the characters from
 * StringHelper.CharacteresNomZoneInvalides. It must not clash, case-insensitively, with another
 * spreadsheet zone or with a second entry in the report list, and it must not look like a cell
 * reference. With uniqueReport set, the whole report name list is also checked against the
 * spreadsheet zones and against itself. With uniqueTableur set, the constructor subscribes to
 * ElementsChanged, and DetachElementsChanged removes that subscription.
 */
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.Struct;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System.Globalization;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de vérification des noms de zones dans le tableur.
/// </summary>
public sealed class RegleNomZone : RegleBase
{
    #region fields

    /// <summary>
    /// _isActif and _nomDeZone are delegates called at each check, so the rule always sees the
    /// current activation state and name rather than values captured at construction.
    /// </summary>
    private readonly Func<bool> _isActif;
    private readonly Func<string> _nomDeZone;
    private readonly ElementsTableur? _elementsTableur;
    private readonly bool _uniqueTableur;
    private readonly bool _uniqueReport;
    /// <summary>
    /// A name counts as duplicated in the report only when it appears at least twice in this list,
    /// so the list is expected to hold the checked name's own entry.
    /// </summary>
    private readonly Func<IEnumerable<string?>>? _toutNomDeZone;

    #endregion fields

    #region constructors

    internal RegleNomZone(Func<bool> isActif, Func<string> nomDeZone, ElementsTableur? elementsTableur, bool uniqueTableur, Func<IEnumerable<string?>>? toutNomDeZone, bool uniqueReport = false)
    {
        _isActif = isActif;
        _nomDeZone = nomDeZone;
        _elementsTableur = elementsTableur;
        _uniqueTableur = uniqueTableur;
        _toutNomDeZone = toutNomDeZone;
        _uniqueReport = uniqueReport;

        // The same uniqueTableur flag governs both subscribing here and unsubscribing in
        // DetachElementsChanged.
        if (_uniqueTableur)
        {
            _elementsTableur.ElementsChanged += ElementsTableurOnZonesChanged;
        }

        // Runs a check right away so the rule has a state before any element change arrives.
        Verifier();
    }
    #endregion constructors

    #region private methods
    private void ElementsTableurOnZonesChanged(object? sender, ElementsTableurEventArgs e)
    {
        // Only changes to the active zone, the zone list or the internal zones can alter the
        // outcome, so other element changes trigger no check.
        if (e.IsZoneActiveChanged || e.IsZonesChanged || e.IsZonesInternesChanged)
        {
            VerifierAsync();
        }
    }
    /// <summary>
    /// Undoes the constructor's subscription; until it is called, every qualifying element change
    /// keeps triggering VerifierAsync on this rule.
    /// </summary>
    internal void DetachElementsChanged()
    {
        if (_uniqueTableur)
        {
            _elementsTableur.ElementsChanged -= ElementsTableurOnZonesChanged;
        }
    }
    #endregion private methods

    protected override void InternalVerifier()
    {
        // Messages are appended in check order, so several failures produce one concatenated text.
        var descriptif = string.Empty;
        var isRespected = true;
        if (_isActif())
        {
            var nomZone = _nomDeZone();
            
            if (string.IsNullOrEmpty(nomZone))
            {
                isRespected = false;
                descriptif += Traduction.rs_ValeurDoitNonNulle;
            }
            else
            {
                // A leading underscore passes outright; otherwise the first character must be a
                // letter. Example: "_A" passes and "1A" fails.
                if (nomZone[0] != '_')
                {
                    if (RegexHelper.IsLettre(nomZone[0].ToString(CultureInfo.InvariantCulture)) == false)
                    {
                        isRespected = false;
                        descriptif += Traduction.rs_ValeurDoitCommencerPar_OuParLettre;   
                    }
                }
                
                // A forbidden character anywhere fails the check, and the message quotes every
                // forbidden character, not only the ones found.
                if (nomZone.Any(c => StringHelper.CharacteresNomZoneInvalides().Contains(c)))
                {
                    isRespected = false;
                    var str = string.Join(", ", StringHelper.CharacteresNomZoneInvalides().Select(c => $"\"{c}\""));
                    descriptif += string.Format(Traduction.rs_ValeurNeDoitContenirNiEspaceNiCaractereInterdit, str);
                }

                
            // A clash with an existing zone counts only when that zone is neither the active zone
            // nor an internal zone of the selected report, all compared case-insensitively;
            // keeping the active zone's own name is therefore not a conflict.
            if (_elementsTableur != null &&
                nomZone.Equals(_elementsTableur.ZoneActive, StringComparison.OrdinalIgnoreCase) == false &&
                _elementsTableur.ZonesInternesAuReportSelectionned.Contains(nomZone, StringComparer.OrdinalIgnoreCase) == false &&
                _elementsTableur.Zones.Any(zone => string.Equals(zone.Nom, nomZone, StringComparison.OrdinalIgnoreCase)))
                {
                    isRespected = false;
                    descriptif = descriptif + Traduction.rs_ValeurExisteDejaDansTableur + " : \"" + nomZone + "\".";
                }

                if (_toutNomDeZone != null)
                {
                    var autreReport = _toutNomDeZone().ToList();
                    // The count must exceed one because the list includes this name's own entry;
                    // with ["Ventes", "ventes"] and the name "VENTES", the count is 2 and the
                    // check fails.
                    if (autreReport.Contains(nomZone, StringComparer.OrdinalIgnoreCase) && autreReport.Count(val => string.Equals(nomZone, val, StringComparison.OrdinalIgnoreCase)) > 1)
                    {
                        isRespected = false;
                        descriptif = descriptif + Traduction.rs_ValeurExisteDejaDansReport + " : \"" + nomZone + "\".";
                    }

                }

                // This test runs last and only if every earlier check passed, so a name shaped
                // like a cell reference is reported on its own.
                if (isRespected && RegexHelper.IsCellule(nomZone))
                {
                    isRespected = false;
                    descriptif = descriptif + Traduction.rs_NomZoneConflitPredefinitTableur;
                }
            }
        }

        // This report-wide check runs even when the rule is inactive, and it examines every report
        // name, not only the current one.
        if (_uniqueReport && _toutNomDeZone != null && _elementsTableur is not null)
        {
            var autreReport = _toutNomDeZone().ToList();
            // Spreadsheet zone names minus the internal zones of the selected report; Except uses
            // default string equality, so only internal names with exactly the same spelling are
            // removed.
            var allConflitTableur = _elementsTableur.Zones.Select(i=>i.Nom).Except(_elementsTableur.ZonesInternesAuReportSelectionned).ToList();

            if (_isActif())
            {
                var nomZone = _nomDeZone();
                // When the rule is active, the current name's first case-insensitive match is
                // removed, so the name does not conflict with itself.
                var nomZoneIndex = EnumerableHelper.IndexOf(allConflitTableur, nom => StringComparer.OrdinalIgnoreCase.Equals(nom, nomZone));
                if (nomZoneIndex >= 0)
                {
                    allConflitTableur.RemoveAt(nomZoneIndex);
                }
            }

            // These are the names present in both the remaining spreadsheet zones and the report
            // list; their count selects the singular or plural message.
            var intersectReport = allConflitTableur.Intersect(autreReport, StringComparer.OrdinalIgnoreCase).ToList();

            if (intersectReport.Any())
            {
                isRespected = false;
                if (string.IsNullOrEmpty(descriptif) == false)
                {
                    descriptif += " Et ";
                }
                descriptif = descriptif + (intersectReport.Count == 1 ? Traduction.rs_ValeurExisteDejaDansReport : Traduction.rs_ValeursExistentDejaDansReport) + " : " + string.Join(", ", intersectReport) + ".";
            }

            // Report names that appear at least twice with exactly the same spelling; for ["A",
            // "A", "b"] the result is ["A"].
            var tousZonesDuTableur = autreReport.GroupBy(i=>i).Where(i=>i.Count() > 1).Select(i=>i.Key).ToList();
            
            if (tousZonesDuTableur.Any())
            {
                isRespected = false;
                if (string.IsNullOrEmpty(descriptif) == false)
                {
                    descriptif += " Et ";
                }
                descriptif = descriptif + (tousZonesDuTableur.Count == 1 ? Traduction.rs_ValeurExisteDejaDansTableur : Traduction.rs_ValeursExistentDejaDansTableur) + " : " + string.Join(", ", tousZonesDuTableur) + ".";
            }
            
        }

        // The general prefix is added only on failure, so when every check passes Description
        // stays empty.
        if (isRespected == false)
        {
            descriptif = Traduction.rs_NomDeZoneIncorrect + ". " + descriptif;
        }

        IsRespected = isRespected;
        Description = descriptif;
    }
}
