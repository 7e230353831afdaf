/*
 * Holds three private lists, of fields, filters and joins, each created empty in the constructor.
 * The fields are readonly, so the lists are never replaced.
 */
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

#region Class

internal sealed class ChampFilterLists
{
   #region Fields

   private readonly List<Champ> _listeChampGroupe;

   private readonly List<Filtre> _listeFiltreGroupe;

   private readonly List<Jointure> _listeJointureGroupe;

   #endregion Fields

   #region Constructors

   public ChampFilterLists()
   {
      _listeChampGroupe = new List<Champ>();
      _listeFiltreGroupe = new List<Filtre>();
      _listeJointureGroupe = new List<Jointure>();
   }

   #endregion Constructors
}

#endregion Class
