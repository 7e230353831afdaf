/*
 * Gathers what a text-file query needs: a connection identifier, the file model, the destination
 * fields and the source file manager. The constructor sets them once, and the internal getters
 * return them.
 */
#nullable enable
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Service.Requeteur.Interface;
using System.Collections.Generic;
using System.Linq;
namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class ParametreRequeteurTexte : IParametreRequeteur
    {
        private readonly List<Champ> _champsDestination;
        private readonly GestionnaireFichierSource _gestionnaireFichierSource;
        private readonly IdentifiantConnexion _identifiantConnexion;

        internal ModeleFichier GetModele() => _modele;

        internal List<Champ> GetChamps() => _champsDestination;

        internal GestionnaireFichierSource GetGestionnaireFichier() => _gestionnaireFichierSource;

        internal IdentifiantConnexion GetIdentifiantConnexion() => _identifiantConnexion;

        public ParametreRequeteurTexte(IdentifiantConnexion identifiantConnexion, ModeleFichier modele, IEnumerable<Champ> champsDestination, GestionnaireFichierSource gestionnaire)
        {
            _modele = modele;
            _gestionnaireFichierSource = gestionnaire;
            _identifiantConnexion = identifiantConnexion;
            // ToList copies the sequence once into a list of its own. Unlike the Excel parameters,
            // report fields are kept exactly as given.
            _champsDestination = champsDestination.ToList();
        }
    }
}
