/*
 * Groups records into a tree of MyGroupe, one level per dimension field, and adds placeholder
 * groups for configured sort values that no record carries. The public method starts a private
 * recursion at dimension 0. Each call groups its records on the fields of dimensions 0 to the
 * current one, recurses into each group for the next dimension, and then builds placeholder
 * records for missing values. The caller's cancellation callback is polled throughout, and an
 * annulled or failed result from any level is returned unchanged.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur
{
    public static class MoteurRegroupementEnregistrement
    {
        /// <summary>
        /// Regroupe tous les records en fonction des champs par dimension
        /// </summary>
        public static RetourAvecErreur<List<MyGroupe>> RegrouperEtAjouterValeurSansOccurence(IEnumerable<Enregistrement> enregistrements, IReadOnlyList<IMyIndex<IReadOnlyChampTriHierarchique>> champsDimensions, int nbChampsDecallage, bool isViderReport, Func<bool> isDemandeAnnuler, bool isRegroupementMultirequete, bool isSansRegroupement = false)
        {
            // Starts the recursion at dimension index 0.
            return RegrouperEtAjouterValeurSansOccurence(enregistrements, champsDimensions, nbChampsDecallage, isViderReport, isDemandeAnnuler, 0, isRegroupementMultirequete, isSansRegroupement);
        }

        private static RetourAvecErreur<List<MyGroupe>> RegrouperEtAjouterValeurSansOccurence(IEnumerable<Enregistrement> enregistrements,
                                                                                              IReadOnlyList<IMyIndex<IReadOnlyChampTriHierarchique>> champsDimensions,
                                                                                              int nbChampsDecallage,
                                                                                              bool isViderReport,
                                                                                              Func<bool> isDemandeAnnuler,
                                                                                              int indexCourant,
                                                                                              bool isRegroupementMultirequete,
                                                                                              bool isSansRegroupement)
        {
            //Si on a pas de dimension, on retourne directement tous les records
            if (champsDimensions.Count == 0)
            {
                // With no dimensions, every record goes into a single ungrouped MyGroupe.
                return new List<MyGroupe>()
                {
                    new MyGroupe(enregistrements)
                };
            }

            var groupes = new List<MyGroupe>();

            // The key covers every dimension up to the current one, so sibling groups at a deeper
            // level differ only in the current field. The parent call has already split records on
            // the earlier fields.
            var comparer = isSansRegroupement ? FabriqueEqualityComparer.GetIdentityEqualityComparerEnregistrement() : FabriqueEqualityComparer.GetEqualityComparerEnregistrement(champsDimensions.Take(indexCourant + 1).Select(f => f.Index).ToArray());
            // GroupBy is lazy and runs only in the foreach below. Each group's key is its first
            // record, which serves as a template for the group's field values.
            var regroupementsBruts = enregistrements.GroupBy(e => e, (cle, record) => new MyGroupe(record, cle), comparer);
            // Holds the current dimension's value from every real group, in string form, so
            // placeholders are made only for values that are absent.
            var hashCleComplet = new HashSet<String>();
            //On selectionne la dimension
            var dimensionCourante = champsDimensions[indexCourant];

            // This check runs before the GroupBy is enumerated, so a cancelled request does no
            // grouping work at this level.
            if (isDemandeAnnuler())
            {
                return RetourAvecErreurHelper.CreateAnnuled<List<MyGroupe>>();
            }
            // Despite its name, this keeps the first group seen. Its key is later used to copy the
            // earlier dimensions' values, which all records at this level share.
            MyGroupe dernierGroupe = null;

            //Pour chaque groupe
            foreach (var regroupementBrut in regroupementsBruts)
            {
                if (dernierGroupe == null)
                {
                    //On garde le premier groupe
                    dernierGroupe = regroupementBrut;
                }
                // The value is recorded before the IsObsoletable test, so an obsoletable group
                // still stops a placeholder being made for its value.
                hashCleComplet.Add(ValueOrEmptyMarker(regroupementBrut.Key[dimensionCourante.Index].ToSecureString(string.Empty)));

                // Groups whose key is obsoletable are left out of the result.
                if (!regroupementBrut.Key.IsObsoletable)
                {
                    MyGroupe regroupement;
                    //Si on est pas sur le dernier index
                    if (champsDimensions.Count != indexCourant + 1)
                    {
                        //On appel la methode en récursif pour trier les sous niveau
                        var retourSousGroupes = RegrouperEtAjouterValeurSansOccurence(regroupementBrut, champsDimensions, nbChampsDecallage, isViderReport, isDemandeAnnuler, indexCourant + 1, isRegroupementMultirequete, isSansRegroupement);
                        if (!retourSousGroupes.IsOperationReussie)
                        {
                            return retourSousGroupes;
                        }

                        var sousGroupes = retourSousGroupes.Retour;
                        // The level passed to MyGroupe is the current index shifted by
                        // nbChampsDecallage. For example, an offset of 2 at index 1 gives level 3.
                        regroupement = new MyGroupe(sousGroupes, regroupementBrut.Key, (nbChampsDecallage + indexCourant));
                    }
                    else
                    {
                        regroupement = new MyGroupe(regroupementBrut, regroupementBrut.Key, (nbChampsDecallage + indexCourant));
                    }
                    if (isDemandeAnnuler())
                    {
                        return RetourAvecErreurHelper.CreateAnnuled<List<MyGroupe>>();
                    }
                    groupes.Add(regroupement);

                }
            }

            //Si on a aucun groupe
            if (dernierGroupe == null)
            {
                // No records reached this level, so there is no template key and no placeholder is
                // added.
                return groupes;
            }

            //En multirequete, on ne veut pas voir les valeurs sans occurence
            if (isRegroupementMultirequete)
            {
                return groupes;
            }

            //On veut pas afficher les valeurs sans occurence
            if (!AjouterTriValeurSansRecordHelper(dimensionCourante))
            {
                return groupes;
            }

            // Placeholders are built from this template key.
            var keyCourante = dernierGroupe.Key;
            List<Enregistrement> cpRecordAjouter = new List<Enregistrement>();
            //Pour chaque valeur triée
            foreach (var valeurTri in dimensionCourante.Element.ValeurTriPersonnalisteReadOnly)
            {
                if (isDemandeAnnuler())
                {
                    return RetourAvecErreurHelper.CreateAnnuled<List<MyGroupe>>();
                }
                var valeurTriModifier = valeurTri;
                // Numeric sort values are reparsed so they match the text form of numeric keys.
                // For example, "05" becomes "5".
                if (ExtensionsHelper.IsIn(dimensionCourante.Element.Type, EnumChamp.Decimal, EnumChamp.Entier) && Divers.IsNumerique(valeurTri))
                {
                    valeurTriModifier = Double.Parse(valeurTri).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                var valeurTriModifierAAjouter = ValueOrEmptyMarker(valeurTriModifier);
                //Si on a moins d'occurence que de valeur total
                if (hashCleComplet.Contains(valeurTriModifierAAjouter) == false)
                {
                    //On crée l'enregistrement
                    var listeValeurEnregistrement = new List<Object>(new object[keyCourante.Taille]);

                    // Every field starts as null, so the placeholder only has values for its
                    // dimension path.
                    for (var index = 0; index < keyCourante.Taille; index++)
                    {
                        listeValeurEnregistrement[index] = null;
                    }
                    var tmp = 0;
                    foreach (var champ in champsDimensions)
                    {
                        // The post-increment copies dimensions 0 to indexCourant-1 only. At index
                        // 0 the loop breaks at once, and at index 2 it copies dimensions 0 and 1.
                        if (indexCourant <= tmp++)
                        {
                            break;
                        }

                        var index = champ.Index;
                        listeValeurEnregistrement[index] = keyCourante[index];
                    }

                    // The sort value is text and is converted to the dimension's field type before
                    // it is stored.
                    listeValeurEnregistrement[dimensionCourante.Index] = ChampTypeHelper.Convertir(EnumChamp.Texte, valeurTriModifier, dimensionCourante.Element.Type);
                    var enregistrementAAjouter = new Enregistrement(listeValeurEnregistrement, true);
                    cpRecordAjouter.Add(enregistrementAAjouter);

                    hashCleComplet.Add(valeurTriModifierAAjouter);
                }
            }
            if (cpRecordAjouter.Count > 0)
            {
                if (isViderReport)
                {
                    // With isViderReport, the real groups at this level are dropped, so only the
                    // placeholders remain.
                    groupes.Clear();
                }

                foreach (var valeurAAjouter in cpRecordAjouter)
                {
                    MyGroupe regroupement;
                    //Si on arrive sur le dernier index
                    if (champsDimensions.Count == indexCourant + 1)
                    {
                        // At the last dimension, the placeholder becomes a leaf group marked with
                        // the true flag.
                        regroupement = new MyGroupe(valeurAAjouter, indexCourant + nbChampsDecallage, true);
                    }
                    else
                    {
                        //On appel la methode pour sous diviser
                        var retourSousGroupes = RegrouperEtAjouterValeurSansOccurence(new List<Enregistrement>() { valeurAAjouter }, champsDimensions, nbChampsDecallage, isViderReport, isDemandeAnnuler, indexCourant + 1, false, isSansRegroupement);
                        if (!retourSousGroupes.IsOperationReussie)
                        {
                            return retourSousGroupes;
                        }

                        var sousGroupes = retourSousGroupes.Retour;
                        // The last argument is the number of dimensions from this level down to
                        // the last one.
                        regroupement = new MyGroupe(sousGroupes, valeurAAjouter, indexCourant + nbChampsDecallage, true, champsDimensions.Count - indexCourant);
                    }
                    if (isDemandeAnnuler())
                    {
                        return RetourAvecErreurHelper.CreateAnnuled<List<MyGroupe>>();
                    }
                    groupes.Add(regroupement);
                }
            }
            // Real groups come first, in the order they first appeared, followed by placeholders
            // in custom sort order. When isViderReport cleared the list and placeholders were
            // added, only the placeholders remain.
            return groupes;
        }

        private static bool AjouterTriValeurSansRecordHelper(IMyIndex<IReadOnlyChampTriHierarchique> champ)
        {
            // Placeholders apply only to a dimension that has a sort of type FixerValeur or
            // FixerZone with IsTriAfficherSansValeur set.
            return champ.Element.HasTri && champ.Element.TypeTri.IsIn(EnumTri.FixerValeur, EnumTri.FixerZone) && champ.Element.IsTriAfficherSansValeur;
        }

        internal static String ValueOrEmptyMarker(String valeur)
        {
            // Both record keys and sort values pass through this method, so empty values from
            // either side map to the same "(vide)" marker and compare equal in the set.
            if (!ToutEmptyHelper.IsVide(valeur))
            {
                return valeur;
            }

            return "(vide)";
        }
    }
}
