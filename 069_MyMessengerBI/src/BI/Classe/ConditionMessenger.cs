/*
 * Holds one named condition that points at a workbook, sheet and cell, and saves or loads it
 * through a GroupePersistantDico under the keys Name, File, Sheet, Cell and CellLabel. The
 * constructor and Charger both start from Initialiser's defaults. Charger then reads each key and
 * finishes with PostCharger, which fills an empty label from the name. Enregistrer writes the same
 * five keys, and Copy takes all five values from another ConditionMessenger.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.BI.Classe
{
  [ClasseAutomatized(Cle = "ConditionMessenger", HasPostCharger = true)]
  public sealed class ConditionMessenger : INom, ICopyable, IEnregistrable
  {
    private string _nom;
    private string _classeur;
    private string _feuille;
    private string _cellule;
    /// <summary>
    /// Display label for the cell. Initialiser sets it to an empty string rather than null, and
    /// after a load PostCharger replaces an empty value with Nom.
    /// </summary>
    private string _libelleCellule;

    public ConditionMessenger()
    {
      this.Initialiser();
    }

    /// <summary>
    /// Lets code in this assembly create a condition that already points at a cell; Nom stays null
    /// and LibelleCellule stays empty until they are set.
    /// </summary>
    internal ConditionMessenger(string classeur, string feuille, string cellule)
      : this()
    {
      this.Classeur = classeur;
      this.Feuille = feuille;
      this.Cellule = cellule;
    }

    [ProprieteAutomatized(Cle = "Name")]
    public string Nom
    {
      get
      {
        return this._nom;
      }
      set
      {
        this._nom = value;
      }
    }

    [ProprieteAutomatized(Cle = "File")]
    public string Classeur
    {
      get
      {
        return this._classeur;
      }
      set
      {
        this._classeur = value;
      }
    }

    [ProprieteAutomatized(Cle = "Sheet")]
    public string Feuille
    {
      get
      {
        return this._feuille;
      }
      set
      {
        this._feuille = value;
      }
    }

    [ProprieteAutomatized(Cle = "Cell")]
    public string Cellule
    {
      get
      {
        return this._cellule;
      }
      set
      {
        this._cellule = value;
      }
    }

    [ProprieteAutomatized(Cle = "CellLabel", ValeurParDefaut = "")]
    public string LibelleCellule
    {
      get
      {
        return this._libelleCellule;
      }
      set
      {
        this._libelleCellule = value;
      }
    }

    /// <summary>
    /// Runs at the end of Charger. Example: a group with Name "Seuil" and no CellLabel loads
    /// LibelleCellule as empty, so the label becomes "Seuil". The method adds no errors of its own,
    /// so it always returns the list it creates here untouched.
    /// </summary>
    private RetourAvecListErreur PostCharger()
    {
      RetourAvecListErreur retour = new RetourAvecListErreur();
      if (string.IsNullOrEmpty(this.LibelleCellule))
        this.LibelleCellule = this.Nom;
      return retour;
    }

    public ICopyable CreerInstance()
    {
      return new ConditionMessenger();
    }

    /// <summary>
    /// Resets every field first, then reads each key from the group. Only CellLabel is read with an
    /// explicit empty-string default; the other four keys pass null.
    /// </summary>
    public RetourAvecListErreur Charger(
      GroupePersistantDico groupe,
      EnumEnregistrerArgs args,
      bool isChargerDepuisGray)
    {
      this.Initialiser();
      RetourAvecListErreur retour = new RetourAvecListErreur();
      this.Nom = groupe.GetProprieteAndRemove("Name", (string) null, (Func<string, string>) null);
      this.Classeur = groupe.GetProprieteAndRemove("File", (string) null, (Func<string, string>) null);
      this.Feuille = groupe.GetProprieteAndRemove("Sheet", (string) null, (Func<string, string>) null);
      this.Cellule = groupe.GetProprieteAndRemove("Cell", (string) null, (Func<string, string>) null);
      this.LibelleCellule = groupe.GetProprieteAndRemove("CellLabel", (string) null, string.Empty, (Func<string, string>) null);
      RetourAvecListErreur retourPostCharger = this.PostCharger();
      // Any errors from PostCharger are appended to the result that Charger returns.
      if (!retourPostCharger.IsOperationReussie)
        retour.AddRange((IEnumerable<RetourAvecErreur>) retourPostCharger);
      return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur(this.Nom, "Name");
      groupe.AjouterValeur(this.Classeur, "File");
      groupe.AjouterValeur(this.Feuille, "Sheet");
      groupe.AjouterValeur(this.Cellule, "Cell");
      // CellLabel is the one key written with an empty-string default, which matches how Charger
      // reads it.
      groupe.AjouterValeur(this.LibelleCellule, "CellLabel", string.Empty);
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      ConditionMessenger condition = elementACopier as ConditionMessenger;
      // Only another ConditionMessenger can be copied from; any other type raises InterneException
      // naming both types.
      if (condition == null)
        throw new InterneException(string.Format("La copie d'un élément de type {0} n'est pas supportée pour un élément de type {1}", (object) elementACopier.GetType(), (object) this.GetType()));
      this.Nom = condition.Nom;
      this.Classeur = condition.Classeur;
      this.Feuille = condition.Feuille;
      this.Cellule = condition.Cellule;
      this.LibelleCellule = condition.LibelleCellule;
    }

    /// <summary>
    /// Defaults shared by the constructor and Charger: the four location and name strings become
    /// null and the label becomes empty.
    /// </summary>
    private void Initialiser()
    {
      this.Nom = (string) null;
      this.Classeur = (string) null;
      this.Feuille = (string) null;
      this.Cellule = (string) null;
      this.LibelleCellule = string.Empty;
    }

    /// <summary>
    /// Same key as the one given in the ClasseAutomatized attribute on the class.
    /// </summary>
    public string Cle
    {
      get
      {
        return "ConditionMessenger";
      }
    }
  }
}
