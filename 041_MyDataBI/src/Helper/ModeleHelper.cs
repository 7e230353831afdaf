/*
 * Supports a Modele's ETL work in three ways: it finds the correspondence tables the model uses,
 * rebuilds a table's fields while keeping identifiers, and records the outcome of an ETL run.
 * SychroniserChampsTable clears the table and clones the new fields into it. It then restores
 * identifiers from the old fields and regenerates any identifier that clashes with the rest of the
 * model. CallbackModeleTermined saves the run's row counts and, once the run has finished, copies
 * the last successful ETL date onto the project's integrated DW tables.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyData.BI.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;

namespace MyData.BI.Helper
{
    public static class ModeleHelper
    {

        public static IEnumerable<TableCorrespondance> GetTableDeCorrespondanceUtilised(Modele modele, IReadOnlyTableCorrespondanceOwner projet)
        {
            var champUtilises = modele.ChampDestinations.EnumererArbreChamp().ToList();
            // Whether SQL translation is possible is checked for the ETL execution type only and
            // passed on with the flattened destination field tree.
            bool traductionSQlPossible = modele.IsTraductionSQLPossible(EnumTypeExecution.ETL);
            return TableDeCorrespondanceHelper.GetTableDeCorrespondanceUtilised(modele, champUtilises, traductionSQlPossible, projet);
        }

        public static void SychroniserChampsTable(Modele modele, Table tableAModifier, List<ChampBase> champsDavant, IEnumerable<ChampBase> champsDapres)
        {
            tableAModifier.Champs.Clear();
            // Old fields without an identifier are dropped here because they have nothing to hand
            // on to a new field.
            var champsAvant = champsDavant.EnumererArbreChamp().Where(x => !string.IsNullOrEmpty(x.Identifiant)).ToList();

            foreach (ChampBase item in champsDapres)
            {
                tableAModifier.Champs.Add(item.Cloner(new CopyArgs(false, true, false), null));
            }
            // Holds the fields of every other table plus the destination field tree; new
            // identifiers must not clash with these. The list grows below, so two fields of this
            // table cannot end up sharing an identifier either.
            List<ChampBase> champsDeBase = modele.Tables.Sauf(tableAModifier)
                .SelectMany(t => t.Champs)
                .Concat(modele.ChampDestinations.EnumererArbreChamp())
                .ToList();


            foreach (ChampBase item in tableAModifier.Champs.EnumererArbreChamp())
            {
                if (item is Champ champ)
                {
                    tableAModifier.InitialiserChampTable(champ);
                    // Fields are matched on NomSQL: a new field with NomSQL "CLIENT_ID" takes the
                    // identifier of the old field that has the same NomSQL.
                    var newChamp = champsAvant.OfType<Champ>()
                        .GetByNomSQL(champ.NomSQL);
                    if (newChamp != null)
                    {
                        ((IIdentifiableModifiable)item).SetIdentifiant(newChamp.Identifiant);
                    }
                }
                else if (item is ChampGroupe groupe)
                {
                    groupe.ChangeOwner(tableAModifier, false);
                    // Groups are matched on Nom instead, and the first old group with that name
                    // wins.
                    var oldGroupe = champsAvant.OfType<ChampGroupe>().FirstOrDefault(x => x.Nom == groupe.Nom);

                    if (oldGroupe != null)
                    {
                        ((IIdentifiableModifiable)item).SetIdentifiant(oldGroupe.Identifiant);
                    }

                }

            }

            // All fields are processed before any group, and each one is added to champsDeBase, so
            // later items are checked against earlier ones.
            foreach (Champ item in tableAModifier.Champs.EnumererArbreChamp().OfType<Champ>())
            {
                if (string.IsNullOrEmpty(item.Identifiant))
                {
                    // A missing identifier is generated from the table's identifier prefix
                    // followed by the field name.
                    modele.GenererEtModifierId(item, false, tableAModifier.GetPrefixeIdentifiant() + item.Nom, false, champsDeBase);
                }
                //Si un champ ayant le même id existait deja, id changé et changement des references
                else if (champsDeBase.Where(x => x != item).GetByIdentifiant(item.Identifiant) != null)
                {
                    // The previous identifier is kept so that links still pointing at it, under
                    // this table's alias, are moved to the regenerated one.
                    string oldId = item.Identifiant;
                    modele.GenererEtModifierId(item, false, tableAModifier.GetPrefixeIdentifiant() + item.Nom, false, champsDeBase);
                    modele.ReAffecterIdChampLien(item.Identifiant, oldId, tableAModifier.Alias);
                }

                champsDeBase.Add(item);
            }

            foreach (ChampGroupe item in tableAModifier.Champs.EnumererArbreChamp().OfType<ChampGroupe>())
            {
                if (string.IsNullOrEmpty(item.Identifiant))
                {
                    modele.GenererEtModifierId(item, false, tableAModifier.GetPrefixeIdentifiant() + item.Nom, false, champsDeBase);
                }
                //Si un champ ayant le même id existait déjà, id changé
                else if (champsDeBase.Where(x => x != item).GetByIdentifiant(item.Identifiant) != null)
                {
                    // Unlike fields, a group whose identifier is regenerated has no links
                    // reassigned.
                    modele.GenererEtModifierId(item, false, tableAModifier.GetPrefixeIdentifiant() + item.Nom, false, champsDeBase);
                }

                champsDeBase.Add(item);
            }
        }

        private static int IndexOf(ChampBase champ, IEnumerable<ChampBase> liste)
        {
            // Counts only non-group entries of the flattened tree, so the index is the field's
            // position among fields alone.
            return liste.EnumererArbreChamp().Where(x => x is not ChampGroupe).MyIndexOf(champ);
        }
        public static void CallbackModeleTermined(Modele modele, Projet projet, PersistanceMySystemClientLectureEcriture persistance, EnumEtatProgression etat, int nombreDeLignesAjouted, int nombreDeLignesModified, int nombreDeLignesSupprimed)
        {
            // Validation happens only on a finished state, but the row counts and the save below
            // happen for every state.
            if (etat.IsIn(
                EnumEtatProgression.Termine,
                EnumEtatProgression.TermineAvecProbleme
                )
            )
            {
                modele.ValiderETL();
            }

            modele.DetailsDernierETL.AffecterChangementNbrLigne(nombreDeLignesAjouted, nombreDeLignesModified, nombreDeLignesSupprimed);
            persistance.EnregistrerETLModele(modele);
            if (etat.IsIn(
                EnumEtatProgression.Termine,
                EnumEtatProgression.TermineAvecProbleme
                )
            )
            {
                // Every loading model in the project tree is included, and each one is saved after
                // its integrated DW tables receive the date.
                foreach (Modele item in projet.EnumererArbreModele().Where(x => x.AChargement))
                {
                    foreach (TableDW table in item.Tables.OfType<TableDW>().Where(x => x.IntegrationDw))
                    {
                        table.DateDernierETLOk = modele.DetailsDernierETL.DateDernierETLOk;
                    }

                    persistance.EnregistrerETLModele(item);
                }
            }
        }
    }
}
