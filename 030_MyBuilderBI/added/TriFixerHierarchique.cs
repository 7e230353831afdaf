using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Root of the fixed-sort tree of the rows (isLigne) or the columns of a pivot table: depth 0,
    /// no parent, its NoeudFixer children hold the fixed values. It is saved under its own key (the pivot table
    /// tests that key to know that a fixed sort was saved) as the list of its nodes in pre-order, each written as
    /// NoeudFixer.Commentaire gives it ("depth_name") and read back by NoeudFixer's parsing constructor, each node
    /// under the last node read one level above it.
    /// </summary>
    public sealed class TriFixerHierarchique : INoeudFixer, IReadOnlyNoeudFixerExecution, IEnregistrable, ICopyable
    {
        private readonly List<NoeudFixer> _Enfants = new List<NoeudFixer>();

        public TriFixerHierarchique(bool isLigne)
        {
            IsLigne = isLigne;
        }

        public bool IsLigne { get; }

        public bool AfficherOccurenceSansValeur { get; set; }

        public List<NoeudFixer> Enfants => _Enfants;

        public int Profondeur => 0;

        public INoeudFixer Parent => null;

        public string Nom => string.Empty;

        public IReadOnlyList<IReadOnlyNoeudFixerExecution> GetEnfants => _Enfants;

        /// <summary>
        /// Every node under the root, each before its children.
        /// </summary>
        public IEnumerable<IReadOnlyNoeudFixerExecution> MiseAPlat()
        {
            return _Enfants.SelectMany(e => e.GetTousLesNoeuds());
        }
        /// <summary>Keys of the rows' and the columns' fixed sorts (their own names; no attribute spells them).</summary>
        internal const string CLE_FIXER_LIGNE = nameof(CLE_FIXER_LIGNE);
        internal const string CLE_TRI_FIXER_COLONNE = nameof(CLE_TRI_FIXER_COLONNE);

        public string Cle => IsLigne ? CLE_FIXER_LIGNE : CLE_TRI_FIXER_COLONNE;

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromIList(MiseAPlat().OfType<NoeudFixer>().Select(n => n.Commentaire()).ToList(), nameof(Enfants));
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false)
        {
            _Enfants.Clear();
            var derniers = new List<INoeudFixer> { this };
            foreach (string data in groupe.GetListAndRemove(nameof(Enfants)))
            {
                var noeud = new NoeudFixer(data);
                INoeudFixer parent = derniers[noeud.Profondeur - 1];
                noeud.SetParent(parent as NoeudFixer);
                (parent == this ? _Enfants : ((NoeudFixer)parent).Enfants).Add(noeud);
                derniers.RemoveRange(noeud.Profondeur, derniers.Count - noeud.Profondeur);
                derniers.Add(noeud);
            }
            return new RetourAvecListErreur();
        }

        public ICopyable CreerInstance() => new TriFixerHierarchique(IsLigne);

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = (TriFixerHierarchique)elementACopier;
            AfficherOccurenceSansValeur = source.AfficherOccurenceSansValeur;
            var groupe = new GroupePersistantDico(Cle);
            source.Enregistrer(groupe, EnumEnregistrerArgs.Xml);
            Charger(groupe, EnumEnregistrerArgs.Xml);
        }
    }
}
