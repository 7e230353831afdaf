/*
 * Decides, while items are dragged over the project tree, whether a list of project item view
 * models may be dropped on the current target held in receiver. It answers DragDropEffects.None to
 * refuse or DragDropEffects.Move to accept. IsAllowDrop first runs common checks on sync state,
 * user rights and identifier clashes. It then applies separate rule blocks for leaf items, for
 * folders and for models, and falls through to Move when no rule refuses. A null receiver and the
 * project itself (this) both stand for the project root. LastPositionConnue exposes the
 * positionDrop field to other code.
 */
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW;
using GalroVik.FW;
using GalroVik.FW.Interface;
using GalroVik.RUI;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.BI;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Extension;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Interface;
using MyKernel.BI.Service.Persistance.BI;
using MyKernel.RUI.Extension;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Windows;

namespace MyData.RUI.VueModele
{
    #region ProjetDataDC

    public sealed partial class ProjetDataDC
    {
        #region Méthodes

        /// <summary>
        /// Each check returns at the first refusal. A list that mixes kinds, such as folders with
        /// models, satisfies none of the All conditions of the kind-specific blocks. Such a list is
        /// therefore decided by the common checks alone and otherwise ends in Move.
        /// </summary>
        public DragDropEffects IsAllowDrop(IList<IItemProjetVM<ItemProjetBase>> objetADropper)
        {
            // A null or empty list is refused, as is any list where an item's IsAutoSyncActif is
            // null or false. Every dragged item must have it set to true.
            if (objetADropper is null || !objetADropper.Any() || objetADropper.Any(item => !item.IsAutoSyncActif.HasValue || !item.IsAutoSyncActif.Value)) return DragDropEffects.None;

            IDossierVM parentDestination = null;

            if (receiver != null)
            {
                // A target that is not a model is itself the destination folder, while a model
                // target sends the drop to its parent. With no receiver the destination stays
                // null, meaning the project root.
                parentDestination = (receiver.ObjetBinded.ItemProjetType != EnumItemProjetType.Modele) ? (IDossierVM)receiver : (IDossierVM)receiver.Parent;
            }

            // These are the siblings the dragged items would join: the children of a destination
            // folder other than the project, otherwise the project's own Liste.
            var listeItemProjetDestination = parentDestination != null && parentDestination != this ? parentDestination.Liste.OfType<IItemProjetVM<ItemProjetBase>>().ToList() : this.Liste.ToList();
            // The logged-in user's right on the destination must pass
            // DroitChecker.IsPrioritaireDroit. A null destination, the root, skips this check.
            if (parentDestination != null && !DroitChecker.IsPrioritaireDroit(((IPartageVM)parentDestination).DroitUtilisateurLogued, null)) return DragDropEffects.None;

            foreach (var item in objetADropper)
            {
                // Refuses when an item shares its Identifiant with an item already at the
                // destination, ignoring the item itself and the other dragged items. Example:
                // dragging A (id 5) into a folder holding B (id 5) gives None, but dragging A
                // within the folder that already holds A is no clash.
                if (listeItemProjetDestination.Where(itemDestination => itemDestination != item).Where(itemDestination => !objetADropper.Contains(itemDestination)).Select(itemDestination => itemDestination.Identifiant).Any(otherId => item.Identifiant == otherId)) return DragDropEffects.None;
            }

            // Leaf block: applies only when no dragged item is a folder or a model.
            if (objetADropper.All(item => item.ItemProjetType != EnumItemProjetType.Dossier
                                        && item.ItemProjetType != EnumItemProjetType.Modele))

            {
                // This branch handles lists with no CONNEXIONDATABASEDATA item. The else branch
                // handles lists containing at least one.
                if (objetADropper.All(item => item.ItemProjetType != EnumItemProjetType.CONNEXIONDATABASEDATA))

                {
                    // Leaf items cannot be dropped at the project root.
                    if (ReferenceEquals(receiver, this) || receiver == null) return DragDropEffects.None;

                    // The nearest database connection above the target is preferred, with the web
                    // service connection as fallback.
                    ConnexionBase connexionDestination = receiver.ObjetBinded.GetConnexionBaseDeDonneeParent() == null
                                            ? receiver.ObjetBinded.GetConnexionWebServiceParent()
                                            : receiver.ObjetBinded.GetConnexionBaseDeDonneeParent();

                    // A target that is itself a connection counts as its own connection.
                    ItemProjetBase connexion1 = receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Connexion
                                            ? receiver.ObjetBinded
                                            : connexionDestination;

                    if (connexion1 != null)
                    {
                        // Under a connection, a list made only of connections is refused. A list
                        // made only of CONNEXIONRESTDATA items is refused under a database
                        // connection.
                        if (objetADropper.All(item => item.ItemProjetType == EnumItemProjetType.Connexion)) return DragDropEffects.None;

                        if (((ConnexionBase)connexion1).IsConnexionDatabase && objetADropper.All(item => item.ItemProjetType == EnumItemProjetType.CONNEXIONRESTDATA))
                        {
                            return DragDropEffects.None;
                        }
                    }
                    else if (objetADropper.All(item => item.ItemProjetType != EnumItemProjetType.Connexion)) return DragDropEffects.None;

                    // Connections cannot be dropped on a model.
                    if (receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele && objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.Connexion)) return DragDropEffects.None;

                    // No item may be dropped on itself.
                    if (objetADropper.Any(item => item == receiver)) return DragDropEffects.None;
                }
                else
                {
                    // Lists holding database connection data also need a non-root target.
                    if (ReferenceEquals(receiver, this) || receiver == null) return DragDropEffects.None;


                    ItemProjetBase connexion1 = receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Connexion
                                            ? receiver.ObjetBinded
                                            : receiver.ObjetBinded.GetConnexionBaseDeDonneeParent();

                    // The connection found must exist, and if it is a ConnexionBase its
                    // IsConnexionDatabase must be true.
                    if (connexion1 is null || (connexion1 is ConnexionBase connexionBase && !connexionBase.IsConnexionDatabase)) return DragDropEffects.None;
                    // Database connection data cannot be dropped on a model.
                    if (receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele
                    && objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.CONNEXIONDATABASEDATA))
                    {
                        return DragDropEffects.None;
                    }


                    // Connections cannot be dragged together with database connection data.
                    if (objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.Connexion)) return DragDropEffects.None;
                }
            }


            // Folder block: applies when every dragged item is a folder.
            if (objetADropper.All(item => item.ItemProjetType == EnumItemProjetType.Dossier))
            {
                //Controle En cas de déplacement du DossierData à la racine du projet
                if (ReferenceEquals(receiver, this) || receiver == null)
                {
                    //On controle que ce ne soit pas des dossiers qui contiennent tous des processus Défiliés. En effet, il es possible de ne pas vouloir partager un dossier entier à un autre utilisateur.
                    //Les processus ou connexions défilés empêchent le drag and drop.

                    if (objetADropper.Any(item => item.ObjetBinded.HasProcessusUnpined())) return DragDropEffects.None;
                    // At the root no further rule applies, so the folders move.
                    return DragDropEffects.Move;
                }

                // Folders cannot be dropped directly on a connection.
                if (receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Connexion)
                {
                    return DragDropEffects.None;
                }


                // A folder cannot be dropped onto itself.
                if (objetADropper.Any(item => item == receiver)) return DragDropEffects.None;

                // Walks from the target's parent up to the project, refusing if an ancestor is one
                // of the dragged folders; otherwise a folder would land inside its own subtree.
                // The loop stops only on reaching this, so every target's parent chain must lead
                // to the project.
                IDossierVM<Dossier> connexionParent = receiver.Parent;

                while (!ReferenceEquals(connexionParent, this))
                {
                    //On vérifie si le parent est elle même dans la liste des dossier droppé
                    if (objetADropper.Any(item => item == connexionParent)) return DragDropEffects.None;

                    connexionParent = connexionParent.Parent;
                }

                if (receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele && objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.Projet))
                {
                    return DragDropEffects.None;
                }

                //Cas de connexion défilée
                if (objetADropper.Any(item => item.ObjetBinded.HasOneRepertoireUnpined())) return DragDropEffects.None;

                //Cas où le parent n'a pas de connexion mais le dossier dropppé oui (Seulement le dossier à la racine d'une connexion peut contenir des informations de connexion)
                if (receiver.ObjetBinded.GetConnexionBaseDeDonneeParent() != null)
                {
                    return DragDropEffects.None;
                }
            }

            // Model block: applies when every dragged item is a model.
            if (objetADropper.All(item => item.ItemProjetType == EnumItemProjetType.Modele))
            {
                // The database connection of the first model stands for the whole list; only this
                // one is compared with the destination below.
                ItemProjetBase connexionData = objetADropper.First().ObjetBinded.GetConnexionBaseDeDonneeParent();

                //Controle liés à une destination racine du projet
                if (ReferenceEquals(receiver, this) || receiver == null)
                {
                    // At the root, models reporting HasIsDefilable are refused, and so are models
                    // that currently sit under a database connection.
                    if (objetADropper.Any(item => item.ObjetBinded.HasIsDefilable())) return DragDropEffects.None;

                    if (connexionData != null)
                    {
                        return DragDropEffects.None;
                    }
                }
                else
                {
                    // The destination connection is the target itself when it is a connection,
                    // otherwise its nearest database connection parent. Example: a model under
                    // connection id 7 dropped in a folder of connection id 7 passes to Move, while
                    // a folder of connection id 9 gives None.
                    ItemProjetBase connexionDataDestination = receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Connexion
                                            ? receiver.ObjetBinded
                                            : receiver.ObjetBinded.GetConnexionBaseDeDonneeParent();

                    if (objetADropper.Any(item => item.ObjetBinded.HasIsDefilable())) return DragDropEffects.None;

                    // Same ancestor walk as for folders, refusing a drop under one of the dragged
                    // items.
                    IDossierVM<Dossier> dossierParent = receiver.Parent;
                    while (!ReferenceEquals(dossierParent, this))
                    {
                        //On vérifie si le parent est elle même dans la liste des dossier droppé
                        if (objetADropper.Any(item => item == dossierParent)) return DragDropEffects.None;

                        dossierParent = dossierParent.Parent;
                    }

                    if (receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele
                        && objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.Projet))
                    {
                        return DragDropEffects.None;
                    }

                    if (objetADropper.Any(item => item.ItemProjetType == EnumItemProjetType.Connexion)) return DragDropEffects.None;

                    //On vérifie que les connexions sont identiques
                    if (connexionData == null)
                    {
                        // A model outside any database connection may not enter one. The
                        // destination is then recomputed with the web service parent, and entering
                        // a web service connection is refused too.
                        if (connexionDataDestination != null) return DragDropEffects.None;

                        connexionDataDestination = receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Connexion
                                                ? receiver.ObjetBinded
                                                : receiver.ObjetBinded.GetConnexionWebServiceParent();

                        if (connexionDataDestination != null) return DragDropEffects.None;

                        //IL a été décidé de faire un simple déplacement, pas de partage détaillé.
                        return DragDropEffects.Move;
                    }
                    else
                    {
                        //Si le dossier destination n'est pas dans une connexion (Ce qui bloquera une déplacement)
                        if (connexionDataDestination == null) return DragDropEffects.None;

                        //Si les connexions ne sont pas identiques
                        if (connexionData.Identifiant != connexionDataDestination.Identifiant) return DragDropEffects.None;
                    }
                }
            }

            //IL a été décidé de faire un simple déplacement, pas de partage détaillé.
            return DragDropEffects.Move;
        }

        #endregion Méthodes




        #region Properties

        /// <summary>
        /// Récupère le dernier point connu du drag and drop, même si le drag and drop est en dehors du control
        /// </summary>
        public Point LastPositionConnue
        {
            // Plain pass-through to positionDrop, with no validation or change notification.
            get { return positionDrop; }
            set { positionDrop = value; }
        }

        #endregion
    }

    #endregion ProjetDataDC
}
