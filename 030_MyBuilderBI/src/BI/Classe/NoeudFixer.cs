using MyBuilder.BI.BI.Interface;
using MyKernel.BI.BI.Interface;
using System.Collections.Generic;
using System.Diagnostics;
using MyBuilder.Engine.Interface;
using System;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Noeud de Fixer.
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}, Count = {Enfants.Count}")]
    public sealed partial class NoeudFixer : INoeudFixer, IReadOnlyNoeudFixerExecution, INom
    {
        private INoeudFixer _Parent;
        private readonly List<NoeudFixer> _Enfants;
        private readonly string _Nom;
        private readonly int _Profondeur;

        /// <summary>
        /// Constructeur du noeud de Fixer.
        /// </summary>
        /// <param name="parent">Son parent.</param>
        /// <param name="nom">Son nom.</param>
        public NoeudFixer(INoeudFixer parent, string nom)
        {
            _Nom = nom;
            // Depth is one more than the parent's, so the parent must not be null and the root has
            // to be made with the other constructor.
            _Profondeur = parent.Profondeur + 1;
            // A parent that is not a NoeudFixer becomes null, so EnumererAscendants stops there
            // even though the depth still counts it.
            SetParent(parent as NoeudFixer);
            _Enfants = new List<NoeudFixer>();
        }

        /// <summary>
        /// Constructeur du noeud de Fixer.
        /// </summary>
        /// <param name="data">Donnée fiche d'un élément du noeud.</param>
        internal NoeudFixer(string data)
        {
            // Reads the "depth_name" form that Commentaire writes. For example "2_Ville" gives
            // depth 2 and the name "Ville".
            string[] infos = data.Split(new[] { '_' }, 2);
            _Profondeur = int.Parse(infos[0]);
            // The split stops at the first '_', so a name that itself contains '_' is kept whole, and
            // input without '_' throws.
            _Nom = infos[1];
            // A parsed node has no parent until SetParent is called.
            _Enfants = new List<NoeudFixer>();
        }

        internal IEnumerable<NoeudFixer> EnumererAscendants()
        {
            // Starts from the direct parent and climbs to the root, and the node itself is never
            // yielded.
            NoeudFixer parent = (NoeudFixer)Parent;
            while (parent != null)
            {
                yield return parent;
                parent = parent.Parent as NoeudFixer;
            }
        }

        /// <summary>
        /// Le noeud Parent.
        /// </summary>
        public INoeudFixer Parent
        {
            get { return _Parent; }
        }

        /// <summary>
        /// Fixe le parent.
        /// </summary>
        /// <param name="parent">Le parent.</param>
        internal void SetParent(INoeudFixer parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Les noeud enfants.
        /// </summary>
        public List<NoeudFixer> Enfants
        {
            get { return _Enfants; }
        }

        /// <summary>
        /// This works because List&lt;NoeudFixer&gt; is covariant through IReadOnlyList, so the
        /// live list is handed out without being copied.
        /// </summary>
        IReadOnlyList<IReadOnlyNoeudFixerExecution> IReadOnlyNoeudFixerExecution.GetEnfants
        {
            get { return Enfants; }
        }

        /// <summary>
        /// Le nom du noeud.
        /// </summary>
        public string Nom
        {
            get { return _Nom; }
        }

        /// <summary>
        /// Profondeur du noeud de Fixer.
        /// </summary>
        public int Profondeur
        {
            get { return _Profondeur; }
        }


        /// <summary>
        /// Le commentaire du noeud .
        /// </summary>
        /// <returns>Le commentaire du noeud.</returns>
        public string Commentaire()
        {
            // The format is kept to match the parsing constructor, so "depth_name" can go out and
            // come back in.
            return Profondeur + "_" + Nom;
        }
    }
}
