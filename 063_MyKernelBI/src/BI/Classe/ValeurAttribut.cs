/*
 * Holds an immutable attribute value with an inheritance level, compared by its text alone. The
 * args constructor and GetValeurSelonEnumEnregistrerArgs are inverses: unless the helper selects
 * saving by inheritance level, the level is appended after a separator when saving and split back
 * off when loading.
 */
using System;

namespace MyKernel.BI.BI.Classe
{
    public readonly struct ValeurAttribut : IEquatable<ValeurAttribut>, IHeritable
    {
        private readonly string _valeur;
        private readonly Heritage _heritage;

        public ValeurAttribut() 
        {
            // The other constructors chain here, so the level starts at 0 unless loading parses
            // one.
            _heritage = new Heritage(0);
            _valeur = null;
        }

        public ValeurAttribut(string valeur) : this()
        {
            _valeur = valeur;
        }

        public ValeurAttribut(string valeur, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args) : this()
        {
            if (Helper.HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args))
            {
                _valeur = valeur;
            }
            else
            {
                // Expects value, separator, integer; without a separator index 1 throws, and a
                // non-integer level makes int.Parse throw.
                string[] valeursAttributSplit = valeur.Split(StringCatalog.arw(-2049156888), StringSplitOptions.None);
                _valeur = valeursAttributSplit[0];
                _heritage = new Heritage(int.Parse(valeursAttributSplit[1]));
            }
        }

        public string Valeur
        {
            get { return _valeur; }
        }

        public Heritage Heritage
        {
            get { return _heritage; }
        }

        public bool Equals(ValeurAttribut other)
        {
            // Heritage is ignored, so values differing only in level are equal, matching
            // GetHashCode.
            return Valeur == other.Valeur;
        }

        public override bool Equals(object obj)
        {
            if (obj is ValeurAttribut valeurAttr)
                return Equals(valeurAttr);
            else
                return false;
        }

        public override int GetHashCode()
        {
            return Valeur is null ? 0 : Valeur.GetHashCode();
        }

        public override string ToString()
        {
            return Valeur;
        }

        public string GetValeurSelonEnumEnregistrerArgs(MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args)
        {
            string valeur = Valeur;
            if (Helper.HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) == false)
                valeur += StringCatalog.arw(-2049156888) + Heritage.GetNiveauHeritage().ToString();

            return valeur;
        }
    }
}
