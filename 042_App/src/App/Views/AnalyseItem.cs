/*
 * Presents one field of a model as an item in an analysis list, exposing an identifier, a display
 * name and flags that tell whether the field appears in the model's WHERE or HAVING filters, its
 * joins or its virtual links. The field itself is the base class's bound object and is read back
 * through GetChamp, while the model is kept locally. The obsolescence label and permission depend
 * on the base's obsolete state and on the inheritance level of that state.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyDatabase.Interface;
using MyException.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyTranslation.FW;
using System;
using System.Linq;

namespace App.Views
{
    internal sealed class AnalyseItem : ItemAnalyseBaseVM
    {
        /// <summary>
        /// Kept here because the base class only receives the field, yet identifier, name and
        /// filter checks all need the owning model.
        /// </summary>
        private readonly Modele modele;

        internal AnalyseItem(Champ e, Modele n, int y, int @as, bool by, bool @do, Action<IElementObsolete> @if, Action<IElementObsolete> @in, Action<Func<ItemAnalyseBaseVM>> @is, Action<ItemAnalyseBaseVM> on, Action or, Func<string, ItemAnalyseBaseVM> @add, Action and, Action @for, Action<ItemAnalyseBaseVM> @get)
         : base(e, y, @as, by, @do, @if, @in, @is, on, or, @add, and, @for, @get) =>
         modele = n;
        /// <summary>
        /// The cast throws if the bound object is not a Champ.
        /// </summary>
        internal Champ GetChamp() => (Champ)ObjetBinded;
        internal Modele GetModele() => modele;
        /// <inheritdoc />
        public override string Identifiant => GetModele().Identifiant + GetChamp().Identifiant;
        /// <inheritdoc />
        public override string Nom
        {
            get
            {
                // Fields owned by a Table get a name translated from their identifier in the
                // context of this model and wrapped in brackets; any other field uses its own
                // name.
                if (GetChamp().Owner is Table)
                    return MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(GetChamp().Identifiant, new ContainerGenerateurIdentifiantChamp(GetModele())).AjouterCrochet();
                return GetChamp().Nom;
            }
        }
        /// <summary>
        /// Vérifie si le champ dans le filtre Where ou Having
        /// </summary>
        public bool IsFiltred => GetModele().FiltreWhere.Enumerer().OfType<Filtre>().Any(ContientChampWhere) || GetModele().FiltreHaving.Enumerer().OfType<Filtre>().Any(ContientChampHaving);

        /// <summary>
        /// Pour voir si le champ est dans une jonction
        /// </summary>
        public bool IsJointure => GetModele().Jointures.Any(ContientChampJointure) || GetModele().LiensVirtuels.Any(ContientChampLienVirtuel);

        /// <inheritdoc />
        internal override string GetLibelleObsolete() => !IsObsolete ? Traduction.rs_RendreChampObsolete : Traduction.rs_ModifierChampObsolete;

        /// <inheritdoc />
        internal override bool CanModifierObsolete() => GetChamp().Owner is not Table && (!IsObsolete || ObjetBinded.Obsolescence.Heritage.GetNiveauHeritage() == 0);

        /// <summary>
        /// A filter matches when this field is among the fields it uses.
        /// </summary>
        private bool ContientChampWhere(Filtre e) => e.GetChampsUtilised().Contains(GetChamp());

        private bool ContientChampHaving(Filtre e) => e.GetChampsUtilised().Contains(GetChamp());

        /// <summary>
        /// A join matches when this field is on either side.
        /// </summary>
        private bool ContientChampJointure(Jointure e) => e.Champ1 == GetChamp() || e.Champ2 == GetChamp();

        private bool ContientChampLienVirtuel(Jointure e) => e.Champ1 == GetChamp() || e.Champ2 == GetChamp();
    }
}
