/*
 * Computes a rank for each model: 0 when it uses no other model, otherwise one more than the
 * highest rank among the models it uses. Quality fields that take a range from another model can
 * raise the rank further. Ranks of registered models are cached in the dictionary as nullable
 * values, where null means not yet computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Moteur
{
    public sealed class CalculateurRangModele
    {
        private readonly Dictionary<IModeleRang, int?> _rangs;

        public CalculateurRangModele(IEnumerable<IModeleRang> modeles)
        {
            _rangs = new Dictionary<IModeleRang, int?>();
            

            if(modeles != null)
            {
                foreach(var modele in modeles)
                {
                    _rangs.Add(modele, null);
                }
            }
            
        }    

        /// <summary>
        /// Adding a new model clears every cached rank, because ranks computed earlier could not
        /// find this model through GetByIdentifiant.
        /// </summary>
        public void AddModele(IModeleRang modele)
        {
            if (!_rangs.ContainsKey(modele))
            {
                ReinitialiserRangs();
                _rangs.Add(modele, null);
            }
        }

        /// <summary>
        /// Clears only this model's cached rank; the model stays registered.
        /// </summary>
        public void RemoveRangModele(IModeleRang modele)
        {
            if (_rangs.ContainsKey(modele))
            {
                _rangs[modele] = null;
            }
        }
            
        private void ReinitialiserRangs()
        {
            var cles = _rangs.Keys.ToList();
            foreach (var cle in cles)
            {
                _rangs[cle] = null;
            }
        }

        public int GetRang(IModeleRang modele)
        {
            // An unregistered model gets its rank only from the models it uses; its quality fields
            // are ignored and the result is not cached.
            if (!_rangs.ContainsKey(modele))
            {
                if (modele.ModelesUtilised.Any())
                {
                    var max = modele.ModelesUtilised.Max(a => GetRang(a));
                    return max + 1;
                }
                return 0;
            }

            if (!_rangs[modele].HasValue)
            {
                var imax = 0;                

                if (modele.ModelesUtilised.Any())
                {
                    imax = modele.ModelesUtilised.Max(a => GetRang(a)) + 1;                    
                }

                // A quality field whose range comes from another registered model raises the rank.
                // For a Source range, the rank goes above every model that model uses; for a
                // Datawarehouse range, it goes above that model itself. Example: a Datawarehouse
                // range on a model of rank 2 gives at least 3.
                foreach (var champQualite in modele.EnumererChampQualites)
                {
                    if (champQualite.QualiteIsDansPlage)
                    {
                        var modeleRang = _rangs.Keys.GetByIdentifiant(champQualite.QualitePlageModeleId);
                        if(modeleRang != null)
                        {
                            switch (champQualite.QualiteSourcePlage)
                            {
                                case EnumQualiteSourcePlage.Source:

                                    if (modeleRang.ModelesUtilised.Any())
                                    {
                                        imax = Math.Max(imax, modeleRang.ModelesUtilised.Max(a => GetRang(a)) + 1);
                                    }

                                    break;
                                case EnumQualiteSourcePlage.Datawarehouse:
                                    imax = Math.Max(imax, GetRang(modeleRang) + 1);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }                        
                    }
                }

                _rangs[modele] = imax;
            }

            return _rangs[modele].Value;
        }
    }
}
