using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The project's attributes with the values that a user or group holds for each.
    /// </summary>
    public sealed class ProprieteAttributsVM : VueModeleBase<UtilisateurBase>
    {
        private readonly ObservableCollection<AttributEtValeursVM> _attributs;

        internal ProprieteAttributsVM(UtilisateurBase utilisateur, SourceProjetClient source, UndoRedoManager undoRedoManager) : base(utilisateur)
        {
            _attributs = new ObservableCollection<AttributEtValeursVM>(source.PersistanceProjet.Projet.Attributs.Select(attribut =>
                new AttributEtValeursVM(attribut, utilisateur.Attributs.TryGetValue(attribut, out List<ValeurAttribut> valeurs) ? valeurs : [], true, this, undoRedoManager)));
        }

        public ObservableCollection<AttributEtValeursVM> Attributs => _attributs;
    }
}
