/*
 * Holds one collection of ConteneurCollaboratifServer keyed by a pair of strings; the property
 * hands out that same instance, so callers read and change it in place.
 */
using MyCore.FW.Classe;
using MyKernel.BI.Classe;
using System;

namespace MyServer.Service
{
    public sealed class GestionAccesConcurrent
	{
        /// <summary>
        /// Created once per instance and never replaced.
        /// </summary>
        private readonly MyKeyedCollection<ValueTuple<string, string>, ConteneurCollaboratifServer> _conteneurs = new MyKeyedCollection<ValueTuple<string, string>, ConteneurCollaboratifServer>();

        public MyKeyedCollection<ValueTuple<string, string>, ConteneurCollaboratifServer> Conteneurs
        {
            get
            {
                return this._conteneurs;
            }
        }
    }
}
