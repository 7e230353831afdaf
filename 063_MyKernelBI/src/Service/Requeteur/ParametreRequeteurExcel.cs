/*
 * Gathers what an Excel query needs: a connection identifier, the file model, the destination
 * fields and the source file manager. The constructor fills these once, and the internal getters
 * hand them back to the requeteur.
 */
#nullable enable
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Requeteur.Interface;
using System.Collections.Generic;
namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class ParametreRequeteurExcel : IParametreRequeteur
    {
        private readonly List<Champ> _champsDestination;
        private readonly GestionnaireFichierSource _gestionnaireFichierSource;
        private readonly IdentifiantConnexion _identifiantConnexion;

        internal List<Champ> GetChamps() => _champsDestination;

        internal ModeleFichier GetModele() => _modele;

        internal GestionnaireFichierSource GetGestionnaireFichier() => _gestionnaireFichierSource;

        internal IdentifiantConnexion GetIdentifiantConnexion() => _identifiantConnexion;

        public ParametreRequeteurExcel(IdentifiantConnexion identifiantConnexion, ModeleFichier modele, IEnumerable<Champ> champsDestination, GestionnaireFichierSource gestionnaire)
        {
            _identifiantConnexion = identifiantConnexion;
            // A new list is built, so the caller's sequence is read only once and is not kept.
            _champsDestination = new List<Champ>();
            foreach (var champ in champsDestination)
            {
                // A report field is not kept. A new field built from the model, with no
                // calculation, takes its place, so the list keeps the same count and order as the
                // input.
                if (champ.IsChampReport)
                {
                    var c = new Champ(modele)
                    {
                        Calcul = EnumCalcul.Aucun
                    };
                    // GetChamps returns the list created above, so adding through it fills
                    // _champsDestination.
                    GetChamps().Add(c);
                }
                else
                {
                    GetChamps().Add(champ);
                }
            }
            _modele = modele;
            _gestionnaireFichierSource = gestionnaire;
        }
    }
}
