using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Struct;

/// <summary>
/// La lecture du classeur (ClosedXML) : la feuille NumeroFeuille, la plage CheminCellules (sinon la plage utilisée),
/// l'entête à NoLigneEntete et les données dès NoPremiereLigneImportation.
/// </summary>
internal sealed partial class ExcelFileReader
{
   private XLWorkbook OuvrirClasseur()
   {
      using var retour = _ExecutionFichier.GetStream().First();
      if (!retour.IsOperationReussie)
      {
         throw new IOException(retour.MessageErreur);
      }
      var memoire = new MemoryStream();
      retour.Retour.Element.CopyTo(memoire);
      memoire.Position = 0;
      return new XLWorkbook(memoire);
   }

   private IXLRange GetPlage(XLWorkbook classeur)
   {
      IXLWorksheet feuille = classeur.Worksheet(Math.Max(1, _structureExcel.NumeroFeuille));
      return string.IsNullOrEmpty(_structureExcel.CheminCellules) ? feuille.RangeUsed() : feuille.Range(_structureExcel.CheminCellules);
   }

   /// <summary>La ligne d'entête (isEntete) ou les lignes de données, lues dans la plage.</summary>
   private RetourAvecErreur<List<List<object>>> ReadRows(bool isEntete)
   {
      try
      {
         using XLWorkbook classeur = OuvrirClasseur();
         IXLRange plage = GetPlage(classeur);
         if (plage == null)
         {
            return new List<List<object>>();
         }
         int premiere = plage.RangeAddress.FirstAddress.RowNumber;
         int derniere = plage.RangeAddress.LastAddress.RowNumber;
         int debut = isEntete ? (_structureExcel.IsEntete ? _structureExcel.NoLigneEntete : _structureExcel.NoPremiereLigneImportation) : _structureExcel.NoPremiereLigneImportation;
         int fin = isEntete ? debut : derniere;
         var lignes = new List<List<object>>();
         for (int noLigne = Math.Max(debut, premiere); noLigne <= fin; noLigne++)
         {
            lignes.Add(plage.Row(noLigne - premiere + 1).Cells().Select(c => c.IsEmpty() ? null : (object)c.Value.ToString()).ToList());
         }
         if (isEntete && !_structureExcel.IsEntete && lignes.Count > 0)
         {
            lignes[0] = lignes[0].Select((_, i) => (object)XLHelper.GetColumnLetterFromNumber(plage.RangeAddress.FirstAddress.ColumnNumber + i)).ToList();
         }
         return lignes;
      }
      catch (Exception ex)
      {
         return new RetourAvecErreur<List<List<object>>>(ex);
      }
   }

   internal List<string> GetEntetes()
   {
      RetourAvecErreur<List<List<object>>> entete = ReadRows(true);
      return entete.IsOperationReussie && entete.Retour.Count > 0 ? entete.Retour[0].Select(v => v?.ToString() ?? string.Empty).ToList() : new List<string>();
   }

   private RetourAvecErreur<List<Champ>> BuildChamps(Modele modele, List<List<object>> lignes, Table table)
   {
      if (lignes.Count == 0)
      {
         return new List<Champ>();
      }
      return lignes[0].Select(v => v?.ToString() ?? string.Empty)
                      .Select(nom => new Champ(GenerateurIdentifiant.GenererIdentifiant(modele, false, string.Concat(table.GetPrefixeIdentifiant(), nom), false), nom, null, table, EnumQualification.Dimension))
                      .ToList();
   }

   private RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> LoadData()
   {
      RetourAvecErreur<List<List<object>>> donnees = ReadRows(false);
      if (!donnees.IsOperationReussie)
      {
         return RetourAvecErreurHelper.ToRetour<(List<List<object>>, List<InfoEntete>)>(donnees);
      }
      List<InfoEntete> entetes = GetEntetes().Select(nom => new InfoEntete(nom, _structureExcel.IsEntete)).ToList();
      return (donnees.Retour, entetes);
   }

   private RetourAvecErreur<InfoGetDonneesExcel> ReadInfoDonnees()
   {
      try
      {
         using XLWorkbook classeur = OuvrirClasseur();
         IXLRange plage = GetPlage(classeur);
         object[][] donnees = plage == null ? Array.Empty<object[]>()
            : plage.Rows().Take(NB_LIGNES_PRECHARGEES).Select(l => l.Cells().Select(c => c.IsEmpty() ? null : (object)c.Value.ToString()).ToArray()).ToArray();
         return new InfoGetDonneesExcel(donnees, (plage?.RangeAddress.FirstAddress.RowNumber ?? 1) - 1, (plage?.RangeAddress.FirstAddress.ColumnNumber ?? 1) - 1, _structureExcel.IsModeListing, 0);
      }
      catch (Exception ex)
      {
         return new RetourAvecErreur<InfoGetDonneesExcel>(ex);
      }
   }

   /// <summary>Un enregistrement par ligne : la valeur de chaque champ de destination prise dans la colonne de son champ source.</summary>
   private IEnumerable<RetourAvecListErreur<Enregistrement>> BuildEnregistrements((List<List<object>>, List<InfoEntete>) donnees, Func<EnumEtatExecution> etatExecution, IReadOnlyList<Champ> champs, ModeleFichier modeleFichier)
   {
      List<string> entetes = donnees.Item2.Select(e => e.GetLibelleEntete()).ToList();
      int[] colonnes = champs.Select(c => entetes.IndexOf((c.ChampSource ?? c).Nom)).ToArray();
      foreach (List<object> ligne in donnees.Item1)
      {
         if (etatExecution() is EnumEtatExecution.Annule or EnumEtatExecution.Annuler)
         {
            yield break;
         }
         // Each value takes its destination field's type, as the text reader gives it.
         yield return new RetourAvecListErreur<Enregistrement>(new Enregistrement(champs.Select((champ, k) => colonnes[k] >= 0 && colonnes[k] < ligne.Count ? champ.Type.StringToType(ligne[colonnes[k]]?.ToString()) : null)));
      }
   }

   internal RetourAvecErreur<List<Zone>> GetFeuillesZones(bool isUniquementZone)
   {
      try
      {
         using XLWorkbook classeur = OuvrirClasseur();
         var zones = classeur.DefinedNames.Select(n => new Zone(n.Name, false, string.Empty, n.RefersTo, n.Comment)).ToList();
         foreach (IXLWorksheet feuille in classeur.Worksheets)
         {
            zones.AddRange(feuille.DefinedNames.Select(n => new Zone(feuille.Name + "!" + n.Name, true, feuille.Name, n.RefersTo, n.Comment)));
            if (!isUniquementZone)
            {
               zones.Add(new Zone(feuille.Name, false, feuille.Name, string.Empty, string.Empty));
            }
         }
         return zones;
      }
      catch (Exception ex)
      {
         return new RetourAvecErreur<List<Zone>>(ex);
      }
   }

   internal RetourAvecErreur<List<object>> GetValeursZone(string nomZone)
   {
      try
      {
         using XLWorkbook classeur = OuvrirClasseur();
         IXLRange plage = classeur.DefinedName(nomZone)?.Ranges.FirstOrDefault()?.AsRange();
         if (plage == null)
         {
            return new RetourAvecErreur<List<object>>(nomZone);
         }
         return plage.FirstRow().Cells().Select(c => c.IsEmpty() ? null : (object)c.Value.ToString()).ToList();
      }
      catch (Exception ex)
      {
         return new RetourAvecErreur<List<object>>(ex);
      }
   }

   internal RetourAvecErreur<bool> IsFeuilleExiste(string nomFeuille)
   {
      try
      {
         using XLWorkbook classeur = OuvrirClasseur();
         return classeur.Worksheets.Contains(nomFeuille) ? true : new RetourAvecErreur<bool>(nomFeuille);
      }
      catch (Exception ex)
      {
         return new RetourAvecErreur<bool>(ex);
      }
   }
}
