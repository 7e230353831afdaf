/*
 * Reads an Excel source for the file-processing pipeline by filling in the base reader's overrides
 * for column discovery, row reads, row counting, info lookup and record enumeration. Row data
 * comes from ReadRows or LoadData, and each failure is passed back by converting its error result
 * to the caller's result type. The row count is kept in a field after the first successful load.
 * Model checks compare fields by position, and compare their names only in listing mode with a
 * header row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;

internal sealed partial class ExcelFileReader : TraitementFichierBase
{
   private readonly StructureExcel _structureExcel;
   /// <summary>
   /// Set by the first successful CountRows and reused afterwards; a failed load leaves it null, so
   /// the next call loads again.
   /// </summary>
   private int? _rowCount;
   private Func<bool, bool, bool, RetourAvecErreur<(List<List<object>>, List<InfoEntete>)>> _loader;

   internal ExcelFileReader(StructureExcel structure, IExecutionFichier execution) : base(structure, execution)
   {
      _structureExcel = structure;
   }

   /// <summary>
   /// Streaming is reported only while the structure's IsInstanceEnCours flag is set.
   /// </summary>
   internal override bool CanStreamResults() => _structureExcel.IsInstanceEnCours;

   internal override RetourAvecErreur<List<Champ>> ReadColumns(Table table)
   {
      // Passes true to ReadRows, whereas ReadAllRows passes false.
      RetourAvecErreur<List<List<object>>> rows = ReadRows(true);
      if (!rows.IsOperationReussie)
      {
         return RetourAvecErreurHelper.ToRetour<List<Champ>>(rows);
      }

      Modele modele = new Modele();
      return BuildChamps(modele, rows.Retour, table);
   }

   internal override bool AppliquerModele(List<Champ> champs, ModeleFichier modeleFichier)
   {
      // If the structure's field and variable validation fails, the model is rejected before any
      // fields are compared.
      if (!_Structure.ValiderChampsEtSyntaxeVariables().IsOperationReussie)
      {
         return false;
      }

      List<Champ> champsModele = modeleFichier.GetTableLocale().Champs.OfType<Champ>().ToList();
      // Fields are matched by index, so lists of different lengths cannot line up. For example, 3
      // fields against 4 model fields gives false at once.
      if (champs.Count != champsModele.Count)
      {
         return false;
      }

      for (int i = 0; i < champs.Count; i++)
      {
         Champ champ = champs[i];
         Champ champModele = champsModele[i];
         if (champ.Qualification != champModele.Qualification)
         {
            return false;
         }
         // Names must match only in listing mode with a header row; in every other case the
         // qualification alone decides.
         if (_structureExcel.IsModeListing && _structureExcel.IsEntete && champ.Nom != champModele.Nom)
         {
            return false;
         }
      }
      return true;
   }

   internal override RetourAvecErreur<InfoGetDonnees> GetInfoAt(int index = -1)
   {
      RetourAvecErreur<InfoGetDonneesExcel> infos = ReadInfoDonnees();
      if (!infos.IsOperationReussie)
      {
         return RetourAvecErreurHelper.ToRetour<InfoGetDonnees>(infos);
      }
      // The Excel-specific info is returned as its base InfoGetDonnees type.
      return infos.Retour;
   }

   internal override RetourAvecErreur<List<List<object>>> ReadAllRows()
   {
      return ReadRows(false);
   }

   internal override RetourAvecErreur<int> CountRows()
   {
      if (!_rowCount.HasValue)
      {
         RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> donnees = LoadData();
         if (!donnees.IsOperationReussie)
         {
            return RetourAvecErreurHelper.ToRetour<int>(donnees);
         }
         _rowCount = donnees.Retour.Item1.Count;
      }
      return _rowCount.Value;
   }

   internal override RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListEnregistrement(IReadOnlyList<Champ> champs, Func<EnumEtatExecution> etatExecution, ModeleFichier modeleFichier, int index = -1)
   {
      RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> donnees = LoadData();
      if (!donnees.IsOperationReussie)
      {
         return RetourAvecErreurHelper.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>(donnees);
      }
      // LoadData runs again on each call; the rows and header info go to BuildEnregistrements
      // together with the state callback.
      return RetourAvecErreurHelper.Create<IEnumerable<RetourAvecListErreur<Enregistrement>>>(BuildEnregistrements(donnees.Retour, etatExecution, champs, modeleFichier));
   }
}
