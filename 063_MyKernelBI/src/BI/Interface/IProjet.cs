/*
 * A project that returns the models of type T that use a given model; T is covariant.
 */
using System.Collections;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface IProjet<out T> where T : IModeleETL
    {
        IEnumerable<T> GetModelesUtlisant(IModeleETL modele);
    }
}
