using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Extension;
using MyCore.FW.Helper;
using MyException.FW;
using MyTranslation.FW.Model;
using MyTranslation.FW.Resources;
using MyPersistance.FW.Classe;
using MyPersistance.FW.Classe.Argument;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.BI.Enumerateur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using GalroVik.FW.Classe.Arguments;
using MyIdentity.BI.Persistance.Classe;
using MyFile.Data.Classe;

namespace MyData.BI.Persistance.Classe
{
    public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
    {
#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Rebuilds the links, virtual links and queries of modeleTemp from modele, keeping only
        /// what still resolves against modeleTemp's own tables and fields.
        /// </summary>
        private static void CopyModeleJointuresAndRequetes(Modele modele, Modele modeleTemp)
        {
            // Entries with a negative Id go through RetirerJointure while the others are only
            // dropped from the collection, so the two groups are detached differently.
            foreach (Jointure jointure in modeleTemp.Jointures.Where(j => j.Id < 0).ToList()) modeleTemp.RetirerJointure(jointure);
            foreach (Jointure jointure in modeleTemp.Jointures.Where(j => j.Id >= 0).ToList()) modeleTemp.Jointures.Remove(jointure);

            // Source links are cloned and their inheritance raised before being attached.
            foreach (Jointure jointure in modele.Jointures.Select(j => j.CloneAccordingToPool()))
            {
                jointure.Heritage.AugmenterHeritage();
                modeleTemp.AjouterJointure(jointure);
            }

            // ToList is needed because RetirerJointure changes the collection being walked.
            foreach (Jointure jointure in modeleTemp.Jointures.ToList())
            {
                modeleTemp.ReAffecterChampsLien(jointure);

                // A link whose two ends cannot both be rebound to fields of modeleTemp is removed
                // rather than kept half attached.
                if (jointure.Champ1 == null || jointure.Champ2 == null)
                {
                    modeleTemp.RetirerJointure(jointure);
                }
            }

            // Same treatment as the joins, applied to virtual links.
            foreach (Jointure jointure in modeleTemp.LiensVirtuels.Where(j => j.Id < 0).ToList()) modeleTemp.RetirerLienVirtuel(jointure);
            foreach (Jointure jointure in modeleTemp.LiensVirtuels.Where(j => j.Id >= 0).ToList()) modeleTemp.LiensVirtuels.Remove(jointure);

            foreach (Jointure jointure in modele.LiensVirtuels.Select(j => j.CloneAccordingToPool()))
            {
                jointure.Heritage.AugmenterHeritage();
                modeleTemp.AjouterLienVirtuel(jointure);
            }

            foreach (Jointure jointure in modeleTemp.LiensVirtuels.ToList())
            {
                modeleTemp.ReAffecterChampsLien(jointure);

                if (jointure.Champ1 == null || jointure.Champ2 == null)
                {
                    modeleTemp.RetirerLienVirtuel(jointure);
                }
            }

            // The removed negative-Id queries are kept in this list so their tables can be merged
            // into same-named source queries below.
            List<Requete> requetes = modeleTemp.Requetes.Where(r => r.Id < 0).ToList();
            foreach (Requete requete in requetes) modeleTemp.RetirerRequete(requete);

            // Only source queries with a non-negative Id are copied.
            foreach (Requete requete in modele.Requetes.Where(r => r.Id >= 0).Select(r => r.CloneAccordingToPool()))
            {
                requete.Heritage.AugmenterHeritage();
                modeleTemp.AjouterRequete(requete);

                // Cloned table references are swapped for modeleTemp's own tables matched by Id;
                // tables with no match are dropped.
                List<Table> tables = requete.Tables.ToList();
                requete.Tables.Clear();

                foreach (Table tableTemp in tables)
                {
                    Table table = modeleTemp.Tables.FirstOrDefault(t => t.Id == tableTemp.Id);
                    if (table != null) requete.Tables.Add(table);
                }

                // Tables of the removed query with the same Nom are added back unless a table with
                // that Id is already present, so no table appears twice.
                Requete requeteTemp = requetes.FirstOrDefault(request => request.Nom == requete.Nom);
                if (requeteTemp != null)
                {
                    foreach (Table table in requeteTemp.Tables)
                    {
                        if (requete.Tables.All(t => t.Id != table.Id)) requete.Tables.Add(table);
                    }
                }
            }
        }
#endif

#if NOYAU_AUTRE_VERSION
        private static void CopyModeleChamps(Modele modele, Modele modeleTemp)
        {
            // The client's own fields are captured before ChampDestinations is cleared further
            // down, since they are reinserted afterwards.
            List<ChampBase> listeChampSrc = modeleTemp.ChampDestinations.EnumererArbreChamp().Where(champ => champ.Transverse == ModeleClient).ToList();

            List<ChampConso> champsConsoSrc = modeleTemp.ChampDestinations.EnumererArbreChamp().OfType<ChampConso>().Where(c => c.Transverse == ModeleClient).ToList();

            // ToDictionary throws if two fields share an Identifiant.
            Dictionary<string, Obsolescence> obsolescences = modeleTemp.EnumererChampDest<Champ>().ToDictionary(champ => champ.Identifiant, champ => champ.Obsolescence);

            foreach (ChampBase champ in listeChampSrc)
            {
                // On ajuste les informations de l'ordre des champs qui reste contenu dans l'identifiant du champ précédent
                if (champ.Parent != null)
                {
                    // Under a parent, a missing predecessor falls back to the parent's
                    // Identifiant, which later means "first in the group".
                    ChampBase champPrecedant = champ.Parent.Liste.LastOrDefault(champs => champs.Identifiant == champ.IdChampPrecedent);
                    if (champPrecedant == null)
                        champ.IdChampPrecedent = champ.Parent.Identifiant;
                    else
                        champ.IdChampPrecedent = champPrecedant.Identifiant;
                }
                else
                {
                    // At root level a missing predecessor becomes null, which later means "insert
                    // at index 0".
                    List<ChampBase> listeChampDestRacine = modeleTemp.ChampDestinations.Where(c => c.Parent == champ.Parent).ToList();
                    ChampBase champPrecedant = listeChampDestRacine.LastOrDefault(champs => champs.Identifiant == champ.IdChampPrecedent);
                    if (champPrecedant != null)
                        champ.IdChampPrecedent = champPrecedant.Identifiant;
                    else
                        champ.IdChampPrecedent = null;
                }
            }

            
            // Sizes flow from the client copy into the source model by Identifiant, so the clones
            // made below carry the client's sizes.
            foreach (Champ champ in modeleTemp.ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(c => !c.Virtuel).ToList())
            {
                Champ champtmp = modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>().FirstOrDefault(t => t.Identifiant == champ.Identifiant);
                if (champtmp != null) champtmp.Taille = champ.Taille;
            }
            
            // On copie les données sauvegardées des champs dans le nouveau modèle
            modeleTemp.ChampDestinations.Clear();

            List<ChampBase> listeChampSrcChild = modele.ChampDestinations.Select(c => c.CloneAccordingToPool()).ToList();

            // On ajoute les champs destinations dans le fichier temporaire
            foreach (ChampBase champ in listeChampSrcChild)
                modeleTemp.AjouterChampBase(champ);


            foreach (ChampBase champ in listeChampSrcChild.EnumererArbreChamp())
            {
                champ.Heritage.AugmenterHeritage();

                Champ champTemp = champ as Champ;
                if (champTemp != null)
                {
                    // An obsolete source field keeps its own obsolescence; otherwise the client's
                    // obsolescence is reused unless it is locked.
                    if (champTemp.Obsolescence.IsObsolete)
                    {
                        // On augmente l'héritage de l'obsolescence pour avoir les MAJ lorsqu'il n'est pas verrouillé 
                        champTemp.Obsolescence.Heritage.AugmenterHeritage();
                    }
                    else if(obsolescences.ContainsKey(champ.Identifiant))
                    {
                        Obsolescence obsoTemp = obsolescences[champ.Identifiant];
                        if (!obsoTemp.Heritage.IsItemVerrouilled)
                        {
                            champTemp.Obsolescence = obsoTemp;
                        }
                    }
                }
                
                // Every clone in the tree is handed to modeleTemp, not only the root fields.
                champ.ChangeOwner(modeleTemp, false);
            }

            // Client fields are reinserted next to their recorded predecessor, inside the matching
            // group if one is found by Identifiant or else by Nom.
            foreach (ChampBase champ in listeChampSrc)
            {
                if (champ is ChampGroupe)
                {
                    ((ChampGroupe)champ).Liste.Clear();
                }

                ChampGroupe groupe = null;
                if (champ.Parent != null)
                {
                    groupe = modeleTemp.ChampDestinations.EnumererArbreChamp().OfType<ChampGroupe>().GetByIdentifiant(champ.Parent.Identifiant);

                    if (groupe == null) groupe = modeleTemp.ChampDestinations.EnumererArbreChamp().OfType<ChampGroupe>().GetByNomOrDefault(champ.Parent.Nom);
                }

                if (groupe == null)
                {
                    champ.Parent = null;
                    // A null or empty predecessor puts the field first at root level.
                    if (string.IsNullOrEmpty(champ.IdChampPrecedent))
                        modeleTemp.ChampDestinations.Insert(0, champ);
                    else
                    {
                        ChampBase champSrcTemp = modeleTemp.GetChampDestByIdentifiant<ChampBase>(champ.IdChampPrecedent);
                        // IndexOf returns -1 when the predecessor is not found, so the field lands
                        // at index 0.
                        int indexTemp = modeleTemp.ChampDestinations.IndexOf(champSrcTemp);
                        modeleTemp.ChampDestinations.Insert(indexTemp + 1, champ);
                    }
                }
                else
                {
                    champ.Parent = groupe;
                    // A predecessor equal to the group's Identifiant means the field goes first in
                    // the group.
                    if (champ.IdChampPrecedent == groupe.Identifiant)
                        groupe.Liste.Insert(0, champ);
                    else
                    {
                        ChampBase champSrcTemp = modeleTemp.GetChampDestByIdentifiant<ChampBase>(champ.IdChampPrecedent);
                        int indexTemp = groupe.Liste.IndexOf(champSrcTemp);
                        groupe.Liste.Insert(indexTemp + 1, champ);
                    }
                }
            }

            ModeleConso modConso = modeleTemp as ModeleConso;
            if (modConso != null)
            {
                champsConsoSrc.ForEach(ValiderAssociationChampConso);
            }

            List<ChampBase> listeChampResultSrc = modeleTemp.ChampDestinations.EnumererArbreChamp().ToList();

            // Each client field gets a fresh identifier, and every field formula is rewritten from
            // the old bracketed identifier to the new one, ignoring case; for example "[Old]"
            // becomes "[New]" for an id changed from Old to New.
            foreach (ChampBase champ in listeChampResultSrc.Where(c => c.Transverse == ModeleClient).Where(ValiderAssociationChampDest).ToList())
            {
                string id = champ.Identifiant;

                GenerateurIdentifiant.GenererEtModifierId<IChampBase>(modeleTemp, champ, false, champ.Nom, true);
                foreach (Champ champTmp in listeChampResultSrc.OfType<Champ>())
                {
                    string texteFormule = StringHelper.Remplacer(champTmp.TexteFormule.TexteOrigine, id.AjouterCrochet(), champ.Identifiant.AjouterCrochet(),
                                                  StringComparison.OrdinalIgnoreCase);
                    champTmp.TexteFormule.SetTexte(texteFormule, champTmp.TexteFormule.Langue, champTmp.Owner);
                }
            }

            // Only root-level aggregated fields are visited, and a source is replaced only when a
            // field with the same identifier and owner identifier exists in modeleTemp.
            foreach (Champ champTmp in modeleTemp.ChampDestinations.OfType<Champ>().Where(m => m.EstChampAgr))
            {
                if (champTmp.ChampSource != null)
                {
                    Champ champ = modeleTemp.GetChampByIdAndTable(champTmp.ChampSource.Identifiant, champTmp.ChampSource.Owner.Identifiant) as Champ;
                    if (champ != null)
                        champTmp.ChampSource = champ;
                }
            }
        }
#endif
    }
}
