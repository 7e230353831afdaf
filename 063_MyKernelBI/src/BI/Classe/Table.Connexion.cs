using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Table : ICopyable, IEnregistrable
    {
        #region IChampOwner membres

        /// <summary>Une table ne connaît pas sa connexion.</summary>
        public string GetConnexionName() => null;

        /// <summary>Le nom de la table tient lieu de nom de modèle.</summary>
        public string GetModelName() => Nom;

        public string GetModelFullName() => Nom;

        /// <summary>Une table n'est pas chargée par l'ETL.</summary>
        public DateTime? GetETLDate() => null;

        public DateTime? GetETLDateOK() => null;

        /// <summary>Une table est une seule requête (IsSourceMultiRequete est faux).</summary>
        public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs) => false;

        #endregion IChampOwner membres

        /// <summary>Ajoute le champ à la fin de la liste racine.</summary>
        public void AjouterChampBase(ChampBase champ) => AjouterChampBase(champ, null);
    }
}
