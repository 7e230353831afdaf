/*
 * Holds a constructor delegate, set through Initialiser, that Fabriquer calls to build a
 * ManagerConfigurationBuilderPageVM from its three arguments.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using System;
namespace MyBuilder.RUI.VueModele
{
    public static class FabriqueManagerConfigurationBuilderVM
    {
        static Func<BuilderBaseDC, ManagerProjetBuilderBase, UndoRedoManager, ManagerConfigurationBuilderPageVM> Fabriqueur;

        public static void Initialiser(Func<BuilderBaseDC, ManagerProjetBuilderBase, UndoRedoManager, ManagerConfigurationBuilderPageVM> constructeur)
        {
            Fabriqueur = constructeur;
        }

        /// <summary>
        /// Initialiser must run first, because invoking the unset null delegate throws
        /// NullReferenceException. A later call to Initialiser replaces the earlier delegate.
        /// </summary>
        public static ManagerConfigurationBuilderPageVM Fabriquer(BuilderBaseDC builderBaseDC, ManagerProjetBuilderBase manager, UndoRedoManager undoRedoManager)
        {
            return Fabriqueur(builderBaseDC, manager, undoRedoManager);
        }
    }
}
