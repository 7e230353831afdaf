/*
 * Validates a destination field's SQL name in four steps: length, format, uniqueness among the
 * model's destination fields, and reserved SQL keywords. When one field reports a duplicate, the
 * other fields with the same name are refreshed too. When a field's name changes, the fields that
 * shared its former name are re-verified, so their errors appear or clear together.
 */
namespace MyData.RUI.VueModele.Regles;

using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class RegleNomSQLValide : RegleBase
{
    private readonly Func<int> _getMaxCharLengthForNomSqlChamp;
    private readonly ChampDestinationVM _championDestination;
    private readonly ConstructionModeleVM _constructionModele;
    /// <summary>
    /// This holds the SQL name seen by the previous verification and is null before the first one.
    /// It is used to find the fields that shared the old name.
    /// </summary>
    private string? _nomSQLVerifie;

    internal RegleNomSQLValide(ChampDestinationVM championDestination, Func<int> getMaxCharLengthForNomSqlChamp, ConstructionModeleVM constructionModele)
    {
        this._championDestination = championDestination;
        this._constructionModele = constructionModele;
        this._getMaxCharLengthForNomSqlChamp = getMaxCharLengthForNomSqlChamp;
    }

    /// <inheritdoc/>
    protected override void InternalVerifier()
    {
        this.IsRespected = true;
        this.Description = string.Empty;

        // Length is checked first. For example, with a maximum of 30, a 31-character name fails
        // and the later checks are skipped.
        if (this._getMaxCharLengthForNomSqlChamp() < this._championDestination.NomSQL.Length)
        {
            this.IsRespected = false;
            this.Description = string.Format(Traduction.rs_LeNomSQLDeXNeDoitPasDepasserYCarac, this._championDestination.Nom, this._getMaxCharLengthForNomSqlChamp());
        }
        else if (!RegexHelper.IsNomSQLValide(this._championDestination.NomSQL))
        {
            this.IsRespected = false;
            this.Description = string.Format(Traduction.rs_NomSQLChampXInvalide, this._championDestination.Nom);
        }
        else
        {
            // The duplicate check writes IsRespected and Description. The keyword message is then
            // appended on a new line, so both problems can be reported together.
            this.VerifierChampPresentPlusieurFois(true);
            // The keyword test is run on the upper-cased name.
            if (MotCleSQLHelper.IsMotCleSQL(this._championDestination.NomSQL.ToUpper()))
            {
                this.IsRespected = false;
                if (!string.IsNullOrEmpty(this.Description))
                {
                    this.Description += Environment.NewLine;
                }
                this.Description += string.Format(Traduction.rs_NomSQLChampXPeutPasEtreMotCleSQL, this._championDestination.Nom, this._championDestination.NomSQL);
            }
        }

        // The fields that shared the name checked last time are checked again, so a field
        // renamed away clears the error on its former twins.
        string? nomSQLPrecedent = this._nomSQLVerifie;
        this._nomSQLVerifie = this._championDestination.NomSQL;
        if (nomSQLPrecedent != null && nomSQLPrecedent != this._nomSQLVerifie)
        {
            // The matching fields are copied to a list before each one is re-verified.
            foreach (ChampDestinationVM champ in this._constructionModele.ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(c => c.NomSQL == nomSQLPrecedent).ToList())
            {
                champ.RegleNomSQL.Verifier();
            }
        }
    }

    /// <summary>
    /// Sets this rule's state from the number of destination fields that share its SQL name. The
    /// flag decides whether the other fields with that name are updated as well.
    /// </summary>
    private void VerifierChampPresentPlusieurFois(bool afficherMessageChampsProblematiques)
    {
        List<IChampAvecRegleNomSQLVM> champsDuMemeType;
        if (this._constructionModele.regleChampsSqlByName != null)
        {
            // When the construction model holds a prebuilt lookup by name, it is used instead of
            // scanning the field tree.
            champsDuMemeType = this._constructionModele.regleChampsSqlByName[this._championDestination.NomSQL];
        }
        else
        {
            champsDuMemeType = this._constructionModele.ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().Where(c => c.NomSQL == this._championDestination.NomSQL).Cast<IChampAvecRegleNomSQLVM>().ToList();
        }

        // The list includes this field itself, so a single match means the name is unique.
        if (champsDuMemeType.Count > 1)
        {
            this.IsRespected = false;
            this.Description = string.Format(Traduction.rs_NomSQLChampsDoitEtreUnique, this._championDestination.Nom, this._championDestination.NomSQL);
            // The other duplicates are re-verified with the flag off, so they update their own
            // state without cascading back. This is what lets renaming one field raise the error
            // on its new twins.
            if (afficherMessageChampsProblematiques)
            {
                // Fields are matched by Identifiant so that this field is left out.
                foreach (IChampAvecRegleNomSQLVM champDuMemeType in champsDuMemeType.Where(c => c.Identifiant != this._championDestination.Identifiant))
                {
                    champDuMemeType.RegleNomSQL.VerifierChampPresentPlusieurFois(false);
                }
            }
        }
        else
        {
            // Passing clears the state that a failed check on the other fields may have set
            // earlier.
            this.IsRespected = true;
            this.Description = string.Empty;
        }
    }
}
