/*
 * Keeps a table of constructors, one per product, and uses it to create and initialise a client
 * reading persistence object. Registration through Add must come first. Each
 * FabriquerEtInitialiser overload builds a Jeton from the project name, user name and product, and
 * looks up that product's constructor. It calls the constructor and returns the result of
 * InitialiserServicePersistance. The two overloads differ only in the configuration type they
 * accept, and both pass it on as ConfigurationMySystemBase.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance.Interface;

namespace MyKernel.BI.Persistance.Fabrique
{
    /// <summary> Fabrique de classe de persistance MySystem Client </summary>
    public static class FabriquePersistanceMySystemClient
    {
        /// <summary>
        /// Static, so registrations last for the process and both overloads read the same table.
        /// </summary>
        private static readonly Dictionary<EnumProduit, Func<IServicePersistanceMySystemCallBack, ConfigurationMySystemBase, Jeton, bool, PersistanceMySystemClientLecture>> dictionnairePersistanceMySystemClient = new Dictionary<EnumProduit, Func<IServicePersistanceMySystemCallBack, ConfigurationMySystemBase, Jeton, bool, PersistanceMySystemClientLecture>>();

        /// <summary> Ajouter un produit </summary>
        /// <param name="produit">Produit</param>
        /// <param name="constructeur">Constructeur</param>
        public static void Add(EnumProduit produit, Func<IServicePersistanceMySystemCallBack, ConfigurationMySystemBase, Jeton, bool, PersistanceMySystemClientLecture> constructeur)
        {
            // A second Add for a product already present is ignored, so the first constructor
            // registered stays in use.
            if (!dictionnairePersistanceMySystemClient.ContainsKey(produit))
            {
                dictionnairePersistanceMySystemClient.Add(produit, constructeur);
            }
        }

        /// <summary> Persistance MySystem </summary>
        public static RetourAvecErreurDisposable<PersistanceMySystemClientLecture> FabriquerEtInitialiser(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemLocal configuration, EnumProduit produit, string nomUtilisateurLogued, string nomProjet)
        {
            var jeton = new Jeton(nomProjet, nomUtilisateurLogued, produit);
            // The key is jeton.Produit, taken from the product handed to Jeton; with no
            // registration for it the Dictionary indexer throws KeyNotFoundException. Both
            // overloads pass false as the last argument.
            return dictionnairePersistanceMySystemClient[jeton.Produit](callBack, configuration, jeton, false).InitialiserServicePersistance();
        }

        /// <summary> Persistance MySystem </summary>
        public static RetourAvecErreurDisposable<PersistanceMySystemClientLecture> FabriquerEtInitialiser(IServicePersistanceMySystemCallBack callBack, ConfigurationServeur configuration, EnumProduit produit, string nomUtilisateurLogued, string nomProjet)
        {
            var jeton = new Jeton(nomProjet, nomUtilisateurLogued, produit);
            return dictionnairePersistanceMySystemClient[jeton.Produit](callBack, configuration, jeton, false).InitialiserServicePersistance();
        }
    }
}
