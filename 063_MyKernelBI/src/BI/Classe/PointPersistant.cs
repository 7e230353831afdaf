/*
 * An integer X/Y point with an optional name that can be ordered, compared, copied, and written to
 * or read from a keyed persistence group. Equality and hashing use only X and Y, so two points
 * with different names are equal, while ordering is by X and then by Y. Charger resets all three
 * values before reading, so any key missing from the group leaves the defaults 0, 0 and null.
 */
using glo = MyTranslation.FW.Traduction;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

[DebuggerDisplay("X = {X}; Y = {Y}; Nom = {Nom}")]
[ClasseAutomatized(Cle = "PersistantPoint")]
public sealed class PointPersistant : INom, IEquatable<PointPersistant>, IComparable<PointPersistant>, ICopyable, IEnregistrable
{
    #region Constructeur

    internal PointPersistant()
    {
        InitialiserDansConstructeur();
    }
    public PointPersistant(int x, int y) : this()
    {
        X = x;
        Y = y;
    }

    #endregion

    #region INom

    [ProprieteAutomatized(Cle = "X", ValeurParDefaut = 0)]
    public int X { get; private set; }
    [ProprieteAutomatized(Cle = "Y", ValeurParDefaut = 0)]
    public int Y { get; private set; }
    [ProprieteAutomatized(Cle = "Name", CleGray = "Nom", ValeurParDefaut = null)]
    public string? Nom { get; set; }

    #endregion

    #region IComparable<Point>

    /// <summary>
    /// The sign of the result gives the order. For example, (2,5) against (2,9) returns -4 because
    /// X is equal, and (1,7) against (3,0) returns -2 because X decides.
    /// </summary>
    public int CompareTo(PointPersistant other)
    {
        if (X == other.X)
        {
            return Y - other.Y;
        }
        return X - other.X;
    }

    #endregion

    #region IEquatable<Point>

    /// <summary>
    /// Only X and Y are hashed, which matches Equals, so Nom has no effect on hashing or equality.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCodeHelper.GetHashCode(X, Y);
    }
    public bool Equals(PointPersistant other)
    {
        return X == other.X && Y == other.Y;
    }

    #endregion

    #region ICopyable

    /// <summary>
    /// Returns a blank point that the copy machinery then fills through Copy.
    /// </summary>
    public ICopyable CreerInstance()
    {
        return new PointPersistant();
    }

    #endregion

    #region IEnregistrablePersistant

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Clearing first means a previously loaded name does not survive when the group has no
        // name entry.
        InitialiserDansConstructeur();
        var retour = new RetourAvecListErreur();
        X = groupe.GetProprieteAndRemove<int>(MyPersistance.FW.MyPersistance.rs_X, null, 0);
        Y = groupe.GetProprieteAndRemove<int>(MyPersistance.FW.MyPersistance.rs_Y, null, 0);
        // Reading passes rs_Nom as a second key alongside rs_Name, like the Name/Nom pair in the
        // attribute, but Enregistrer writes only under rs_Name.
        Nom = groupe.GetProprieteAndRemove(MyPersistance.FW.MyPersistance.rs_Name, MyPersistance.FW.MyPersistance.rs_Nom, null);
        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // The defaults passed here are the same ones Charger falls back to.
        groupe.AjouterValeur(X, MyPersistance.FW.MyPersistance.rs_X, 0);
        groupe.AjouterValeur(Y, MyPersistance.FW.MyPersistance.rs_Y, 0);
        groupe.AjouterValeur(Nom, MyPersistance.FW.MyPersistance.rs_Name, null);
    }

    #endregion

    #region ICopyable

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Copying from any other ICopyable type throws InterneException, and the message names
        // both the source type and the target type.
        if (elementACopier is not PointPersistant point)
        {
            throw new InterneException(glo.rs_Source + elementACopier.GetType() + glo.rs_CibleEst + GetType());
        }

        X = point.X;
        Y = point.Y;
        Nom = point.Nom;
    }

    #endregion

    #region Membres Privés

    private void InitialiserDansConstructeur()
    {
        X = 0;
        Y = 0;
        Nom = null;
    }

    #endregion


    public string Cle => MyPersistance.FW.MyPersistance.rs_PersistantPoint;
}

public static class PointPersistantHelper
{
    /// <summary>
    /// Matches on coordinates through Equals, so a point with the same X and Y but a different name
    /// still counts as contained.
    /// </summary>
    public static bool ContientPoint(this IEnumerable<PointPersistant> listes, PointPersistant point)
    {
        return listes.Any(x => x.Equals(point));
    }
}
