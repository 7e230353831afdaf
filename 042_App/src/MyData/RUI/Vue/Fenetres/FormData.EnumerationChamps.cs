/*
 * Walks the field graph of a project breadth-first: each field leads on to the fields it uses, or
 * to the destination fields built from it, either within one model or across the project's models.
 * GenerateRandomChamps is separate and makes one random sample value per field according to its
 * type. All these methods are lazy iterators, so nothing is walked or generated until the caller
 * enumerates the result.
 */
using DevExpress.Xpf.Core;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW.Service;
using GalroVik.FW.Service.Translation;
using GalroVik.FW.Service.Translation.Interface;
using GalroVik.RUI.Theme;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.EventArg;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.ViewModel.WindowEvent;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;
using GalroVik.RUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.Vue.Composants;
using MyKernel.BI.BI.Classe.ExpressionTechnique;
using GalroVik.FW.Model.Interface;
using MyKernel.RUI.VueModele.Composants;
using System.Windows.Interop;
using GalroVik.RUI.Service.Interop;
using GalroVik.FW.Service.Interface;
using MyKernel.BI.BI.Interface.Manage;
using MyKernel.BI.BI.Classe.Traitement;
using static MyKernel.BI.BI.Classe.Classe2016;
using System.Windows.Automation.Peers;
using MyKernel.RUI.Engine.WindowManager;

namespace MyData.RUI.Vue.Fenetres
{
    public sealed partial class FormData : MyRibbonWindow
    {
        /// <summary>
        /// Searches every model in the project tree for TableDW tables whose source model is the
        /// field's owner, and yields the destination field in that table with the same NomSQL,
        /// paired with the model that holds the table.
        /// </summary>
        private static IEnumerable<(Champ,Modele)> EnumerateModelesOfChamp(Champ iC, Projet iP)
        {
            foreach (Modele lModele in ItemProjetHelper.EnumererArbreModele(iP))
            {
                foreach (Table lTable in lModele.Tables)
                {
                    if (!(lTable is TableDW lTableDW) || lTableDW.ModeleSource != iC.Owner)
                        continue;

                    yield return (lTableDW.EnumererChampDest<Champ>().GetByNomSQL(iC.NomSQL), lModele);
                }
            }
        }

        /// <summary>
        /// Breadth-first walk starting with iC itself. A field owned by a Modele leads to the
        /// fields it uses; any other field leads to its destination fields. Each yielded field is
        /// expanded right after it is handed out.
        /// </summary>
        public static IEnumerable<Champ> EnumerateChamps(Champ iC)
        {
            Queue<Champ> lQueue = new Queue<Champ>();
            lQueue.Enqueue(iC);

            while (lQueue.Any())
            {
                var lC = lQueue.Dequeue();
                yield return lC;

                if (lC.Owner is Modele)
                {
                    foreach (Champ lCC in GetUsedChamps(lC))
                    {
                        lQueue.Enqueue(lCC);
                    }
                }
                else
                {
                    foreach (Champ lCC in GetDestinationChamps(lC))
                    {
                        lQueue.Enqueue(lCC);
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first walk over (field, model) pairs. Each field leads to the fields of the same
        /// model that use it. A field owned by a Modele also leads to the matching destination
        /// fields in other models of iP.
        /// </summary>
        public static IEnumerable<Champ> EnumerateChampsInProjet(Champ iC, Modele iM, Projet iP)
        {
            Queue<(Champ, Modele)> lQueue = new Queue<(Champ, Modele)>();
            lQueue.Enqueue((iC, iM));

            while (lQueue.Any())
            {
                var lC = lQueue.Dequeue();
                yield return lC.Item1;

                // Fields found inside the model stay paired with the same model.
                foreach (Champ lCC in EnumerateChampsInModele(lC.Item1, lC.Item2))
                    lQueue.Enqueue((lCC, lC.Item2));

                if (lC.Item1.Owner is Modele)
                {
                    foreach ((Champ, Modele) lT in EnumerateModelesOfChamp(lC.Item1, iP))
                        lQueue.Enqueue(lT);
                }
            }
        }

        /// <summary>
        /// Yields each destination field of the model whose list of used fields, as filled by
        /// RemplirChampUtilise with false, contains iC.
        /// </summary>
        public static IEnumerable<Champ> EnumerateChampsInModele(Champ iC, Modele iMExclue)
        {
            foreach (var lTable in iMExclue.EnumererChampDest<Champ>())
            {
                // A fresh list per field, so one field's used fields never leak into the next
                // check.
                List<Champ> lLC = new List<Champ>();
                lTable.RemplirChampUtilise(lLC, iMExclue, false);

                if (!lLC.Contains(iC))
                    continue;

                yield return lTable;
            }
        }

        /// <summary>
        /// Yields one value per field, in the order of iChamps. An unhandled type throws only when
        /// enumeration reaches that field.
        /// </summary>
        private static IEnumerable<object> GenerateRandomChamps(Random iRandom, List<Champ> iChamps, int iTailleMaxTexte)
        {
            foreach (var item in iChamps)
            {
                switch (item.Type)
                {
                    case EnumChamp.TEXT:
                        // Random.Next(1, max) excludes max, so text length runs from 1 to
                        // iTailleMaxTexte - 1. For example, 10 gives lengths 1 to 9, 1 gives
                        // length 1, and a value below 1 throws.
                        yield return RandomString(iRandom.Next(1, iTailleMaxTexte));
                        break;
                    case EnumChamp.INT:
                        // Integers 1 to 999; floats below fall in [0, 1000).
                        yield return iRandom.Next(1, 1000);
                        break;
                    case EnumChamp.FLOAT:
                        yield return iRandom.NextDouble() * 1000;
                        break;
                    case EnumChamp.DATE:
                        yield return RandomDate();
                        break;
                    case EnumChamp.HOUR:
                        // The upper bound is exclusive, so hours run from 0 to 22.
                        yield return iRandom.Next(0, 23);
                        break;
                    case EnumChamp.TIMESTAMP:
                        yield return RandomDate();
                        break;
                    case EnumChamp.BOOL:
                        // 499 of the 999 possible draws (1 to 499) are below 500, so true comes
                        // out just under half the time.
                        yield return iRandom.Next(1, 1000) < 500;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            string RandomString(int iTailleMax)
            {
                // 62 letters and digits, each picked with equal chance.
                const string lChars = "azertyuiopqsdfghjklmwxcvbnAZERTYUIOPQSDFGHJKLMWXCVBN1234567890";
                var lC = new char[iTailleMax];

                for (var lI = 0; lI < iTailleMax; lI++)
                    lC[lI] = lChars[iRandom.Next(lChars.Length)];

                return new String(lC);
            }

            DateTime RandomDate()
            {
                // Dates and timestamps are the current time plus 1 to 999 seconds.
                return DateTime.Now.AddSeconds(iRandom.Next(1, 1000));
            }
        }
    }
}
