/*
 * Holds one icon-set rule made of an operator, a text value and a value kind, and moves it between
 * memory and a GroupePersistantDico. Charger resets every field through Init, reads the three keys
 * with the same defaults Init sets, then runs TraiterPostCharger, which rewrites zone references
 * in Valeur only when the data comes from Gray. Enregistrer writes the same three keys back, and
 * Copy copies them field by field from another instance.
 */
using MyBuilder.BI.BI.Interface;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using System;
using BI = MyBuilder.BI.BI;

namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// Propriété d'un jeu d'icône.
/// </summary>
[ClasseAutomatized(Cle = "IconGameProperty", HasPostCharger = true)]
public sealed class ProprieteJeuIcone : ICopyable, IEnregistrable
{
    /// <summary>
    /// Constructeur.
    /// </summary>
    internal ProprieteJeuIcone() => this.Init();

    /// <summary>
    /// Opérateur.
    /// </summary>
    [ProprieteAutomatized(Cle = "Operator", ValeurParDefaut = EnumOperateurTableur.NoEquals)]
    public EnumOperateurTableur Operateur { get; set; }

    /// <summary>
    /// Valeur.
    /// </summary>
    [ProprieteAutomatized(Cle = "Value", ValeurParDefaut = "")]
    public string Valeur { get; set; } = null!;

    /// <summary>
    /// Kind of value the rule holds; its default Nombre is repeated in Init, Charger and
    /// Enregistrer, so a change must be made in all four places.
    /// </summary>
    [ProprieteAutomatized(Cle = "Type", ValeurParDefaut = BI.MyEnum.EnumTypeProprieteJeuIcone.Nombre)]
    public BI.MyEnum.EnumTypeProprieteJeuIcone Type { get; set; }

    #region Private

    /// <summary>
    /// Post-chargement.
    /// </summary>
    /// <param name="groupePersistantDico">Le groupe de données du graphe.</param>
    /// <param name="isChargerDepuisGray">Lecture depuis le fichier Gray.</param>
    /// <returns>Résultat du post-chargement.</returns>
    private RetourAvecListErreur TraiterPostCharger(GroupePersistantDico groupePersistantDico, bool isChargerDepuisGray)
    {
        // Only a value whose first character is @ is rewritten, and only on a Gray load; any other
        // load leaves Valeur unchanged.
        if (isChargerDepuisGray && Valeur.StartsWith("@", StringComparison.OrdinalIgnoreCase))
        {
            // For each name and column type the helper extracts, both the plain and the typed
            // reference forms are replaced by the same à_ form; for a pair (Prix, N), "@[Prix]"
            // and "@N[Prix]" both become "à_Prix".
            foreach (var (nomZone, typeColonne) in RegexHelper.RecupererNomZoneEtType(Valeur))
            {
                // Only the new form trims the name; the old forms keep the name as extracted so
                // they match the text as written.
                var zone = "à_" + nomZone.Trim();
                var zoneOld = "@[" + nomZone + "]";
                Valeur = StringHelper.Remplacer(Valeur, zoneOld, zone, StringComparison.OrdinalIgnoreCase);
                zoneOld = "@" + typeColonne + "[" + nomZone + "]";
                Valeur = StringHelper.Remplacer(Valeur, zoneOld, zone, StringComparison.OrdinalIgnoreCase);
            }
        }

        return new ();
    }

    /// <summary>
    /// Initialiser.
    /// </summary>
    private void Init()
    {
        Operateur = EnumOperateurTableur.NoEquals;
        Valeur = string.Empty;
        Type = BI.MyEnum.EnumTypeProprieteJeuIcone.Nombre;
    }

    #endregion

    #region Implementation d'interface

    /// <inheritdoc />
    public ICopyable CreerInstance() => new ProprieteJeuIcone();

    /// <summary>
    /// Charge l'élément.
    /// </summary>
    /// <param name="groupe">Le groupe d'objets.</param>
    /// <param name="args">Les arguments de l'enregistrement.</param>
    /// <param name="isChargerDepuisGray">Charge les données depuis Gray.</param>
    /// <returns>Informations à l'issue du chargement.</returns>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resetting first means any key absent from the group leaves its default rather than a
        // value from an earlier load.
        Init();
        var retourAll = new RetourAvecListErreur();
        Operateur = groupe.GetProprieteAndRemove("Operator", default, EnumOperateurTableur.NoEquals);
        Valeur = groupe.GetProprieteAndRemove("Value", default, string.Empty);
        Type = groupe.GetProprieteAndRemove("Type", default, BI.MyEnum.EnumTypeProprieteJeuIcone.Nombre);

        // Must run after Valeur is read, since it rewrites that value; its errors are merged only
        // when it reports failure.
        var retour = TraiterPostCharger(groupe, isChargerDepuisGray);
        if (!retour.IsOperationReussie)
            retourAll.AddRange(retour);

        return retourAll;
    }

    /// <summary>
    /// Graphe à enregistrer.
    /// </summary>
    /// <param name="groupe">Le groupe d'objets.</param>
    /// <param name="args">Les arguments de l'enregistrement.</param>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(Operateur, "Operator", EnumOperateurTableur.NoEquals);
        groupe.AjouterValeur(Valeur, "Value", string.Empty);
        groupe.AjouterValeur(Type, "Type", BI.MyEnum.EnumTypeProprieteJeuIcone.Nombre);
    }

    /// <inheritdoc />
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Throws when the source is any other ICopyable type, so only another ProprieteJeuIcone
        // can be copied into this rule.
        if (elementACopier is not ProprieteJeuIcone sourceObj)
            throw new MyCore.FW.Classe.InterneException($"L'objet source doit obligatoirement hériter du type {elementACopier.GetType()}! elementACopier.GetType() != {GetType()}");
        Operateur = sourceObj.Operateur;
        Valeur = sourceObj.Valeur;
        Type = sourceObj.Type;
    }

    #endregion

    /// <inheritdoc />
    public string Cle => nameof(ProprieteJeuIcone);
}
