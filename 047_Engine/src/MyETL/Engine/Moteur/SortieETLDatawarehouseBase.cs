/*
 * Base class for writing ETL output into one data warehouse table. The constructor builds a SQL
 * generator (_MoteurSQL) from the fields, takes the connection's first database, and obtains a
 * warehouse connector (_Connecteur). Table-management methods (create, drop, alter, primary key,
 * indexes, deletes) build SQL with _MoteurSQL and run it through _Connecteur. Failures come back
 * as return values and most are also raised through OnError. SupprimerIndexs fills indexConserves,
 * which CreerIndex later reads, so drop indexes before recreating them. cancellationSource is set
 * only while BulkCopyAsync runs, and RollBack cancels it before the subclass rollback; derived
 * classes supply the per-record add, update, delete and finalisation.
 */
using MyDatabase.Interface;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Struct;
using MyETL.Engine.Moteur.Event;
using MyETL.Engine.MyEnum;
using MyETL.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Environment = MyKernel.BI.Moteur.Environment;

namespace MyETL.Engine.Moteur
{
    public abstract partial class SortieETLDatawarehouseBase : IDatawarehouseWriter, IDisposable
    {
        private readonly ConnexionBaseDeDonnee connexion;
        private readonly BaseDeDonnee baseDeDonnee;
        private readonly bool isConserverIndex;
        private readonly IFiltreGroupeExecution filtreGroupeExecution;
        /// <summary>
        /// Names of existing indexes that SupprimerIndexs left in place because isConserverIndex is
        /// set; CreerIndex passes them to the SQL generator. The list is only appended to.
        /// </summary>
        private readonly List<string> indexConserves;
        private readonly bool isToleredErreurs;
        /// <summary>
        /// Reader opened by InitialiserUpdate; Dispose resets its execution state.
        /// </summary>
        private RequeteurSQL requeteur;
        /// <summary>
        /// Created at the start of each BulkCopyAsync call and set back to null when it completes;
        /// RollBack cancels it if present.
        /// </summary>
        private CancellationTokenSource cancellationSource;
        protected readonly MoteurSQL _MoteurSQL;
        protected readonly IConnecteurDWBase _Connecteur;
        protected readonly IReadOnlyList<IChampSQL> _Champs;
        /// <summary>
        /// Primary key fields paired with their position in _Champs, filled once in the
        /// constructor.
        /// </summary>
        protected readonly List<IMyIndex<IChampSQL>> _IndexClePrimaire;
        public event EventHandler<ErreurETLEventArgs> OnError;
        public event EventHandler<MessageRessource> OnProgression;

        public abstract IRetourAvecErreur AjouterEnregistrement(string nomTable, Enregistrement enregistrement);

        public abstract RetourAvecErreur SupprimerEnregistrement(string nomTable, Enregistrement enregistrement) ;

        public abstract RetourAvecErreur ModifierEnregistrement(string nomTable, Enregistrement enregistrement) ;

        public abstract RetourAvecErreur Finaliser();

        protected abstract void InterneRollBack();

        protected abstract bool IsTraiterNullDW();

        protected SortieETLDatawarehouseBase(ConnexionBaseDeDonnee connexion
                                            , IReadOnlyList<Champ> champs
                                            , IFiltreGroupeExecution filtreETL
                                            , bool isConserverIndex
                                            , bool isToleredErreurs)
        {
            this.connexion = connexion;
            _Champs = champs;
            filtreGroupeExecution = filtreETL;

            // Built before the try block, so a failure here is not replaced by the translated
            // connection message.
            _MoteurSQL = new MoteurSQL(champs.Select(x => new ChampMoteurSQL(x)).ToList(), connexion, connexion.BaseDeDonnees.First(), EnumTypeExecution.ETL);
            // Any failure while taking the first database or creating the connector is replaced by
            // a generic translated exception, and the original exception is dropped. The as cast
            // gives null, not an exception, when the returned connector does not implement
            // IConnecteurDWBase.
            try
            {
                baseDeDonnee = this.connexion.BaseDeDonnees.First();
                _Connecteur = FabriqueConnecteur.GetConnecteur(new ParametresConnexion(connexion.ConnexionType, connexion.TimeOut), baseDeDonnee.ReadOnlyParametre, baseDeDonnee.Nom) as IConnecteurDWBase;
            }
            catch (Exception)
            {
                throw new Exception(Traduction.rs_ConnexionDWImpossible);
            }

            _IndexClePrimaire = new List<IMyIndex<IChampSQL>>();
            // Records each key field with its position, e.g. fields [Id (key), Nom, Code (key)]
            // give entries (Id, 0) and (Code, 2).
            for (int x = 0; x < _Champs.Count; x++)
            {
                if (champs[x].IsClePrimaire)
                {
                    _IndexClePrimaire.Add(_Champs[x].ToMyIndex(x));
                }
            }
            indexConserves = new List<string>();
            this.isConserverIndex = isConserverIndex;
            this.isToleredErreurs = isToleredErreurs;
        }

        /// <summary>
        /// Every error notification carries progress 0 and the Erreur state.
        /// </summary>
        private void NotifierErreur(Exception x) => OnError?.Invoke(this, new ErreurETLEventArgs(new RetourAvecListErreur(x, true), 0, EnumEtatProgression.Erreur));

        private void NotifierErreurs(RetourAvecListErreur x) => OnError?.Invoke(this, new ErreurETLEventArgs(x, 0, EnumEtatProgression.Erreur));

        private void NotifierProgression(MessageRessource x) => OnProgression?.Invoke(this, x);        

        /// <summary>
        /// Opens a reader over the filtered warehouse select for the given table and database. On
        /// failure it logs and resets the reader's state, so Dispose later finds nothing running.
        /// </summary>
        public bool InitialiserUpdate(string nomTable, string nomBaseDeDonnee)
        {
            string requete = _MoteurSQL.Generer_SELECT_DW(nomTable, nomBaseDeDonnee, filtreGroupeExecution);
            requeteur = new RequeteurSQL(new ParametresConnexion(connexion.ConnexionType, TimeSpan.Zero), baseDeDonnee, requete, new List<int>(), false);
            if (requeteur.OuvrirRequete().IsOperationReussie)
            {
                return true;
            }
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Developpement, () => "Erreur requete Update");
            requeteur.SetEtatExecution(EnumEtatExecution.Aucun);
            return false;
        }

        /// <summary>
        /// Drops the key first, so AlterTable sees each key column with IsPrimaryKey false and
        /// rewrites its type with the key suffix. Then the key is recreated. Only the drop gets the
        /// formatted table name; if the drop fails, nothing is altered.
        /// </summary>
        public IRetourAvecErreur ModifierClePrimaire(string nomTable)
        {
            IRetourAvecErreur ret = SupprimerClePrimaire(connexion.FormaterNomTableAvecVariables(nomTable, baseDeDonnee, true));
            if (!ret.IsOperationReussie)
            {
                return ret;
            }

            AlterTable(nomTable);
            return CreerClePrimaire(nomTable);
        }

        public IRetourAvecErreur SupprimerClePrimaire(string nomTable)
        {
            RetourAvecErreur<bool> ret = _Connecteur.HasClePrimaire(nomTable);
            // Three outcomes: the check failed (its error is returned), no key exists (success
            // without a query), or a key exists (the connector's drop result is returned).
            return ret.IsOperationReussie ? (ret.Retour ? _Connecteur.SupprimerClePrimaire(nomTable) : RetourAvecErreur.OperationReussie) : ret;
        }

        /// <summary>
        /// Copies the connector's non-key index list into a new list; a failed lookup is converted
        /// to the list-typed error.
        /// </summary>
        internal RetourAvecErreur<List<InformationIndex>> GetIndexHorsClePrimaire(string nomTable)
        {
            List<InformationIndex> indexs = new List<InformationIndex>();
            RetourAvecErreur<List<InformationIndex>> x = _Connecteur.GetIndexSansClePrimaire(nomTable);
            if (!x.IsOperationReussie)
            {
                return x.ToRetour<List<InformationIndex>>();
            }

            foreach (InformationIndex y in x.Retour)
            {
                indexs.Add(y);
            }

            return indexs;
        }

        /// <summary>
        /// With isConserverIndex, an index is kept when its name equals a field's SQL name. For
        /// example, fields Id and Nom with indexes Nom and IX_Old: IX_Old is dropped and Nom is
        /// kept. Without the flag, both are dropped. Drops run in order and stop at the first
        /// failure, and drops already made are not undone.
        /// </summary>
        public IRetourAvecErreur SupprimerIndexs(string nomTable)
        {
            List<string> listReq = new List<string>();
            RetourAvecErreur<List<InformationIndex>> x = _Connecteur.GetIndexSansClePrimaire(nomTable);
            if (!x.IsOperationReussie)
            {
                return x;
            }

            foreach (InformationIndex informationIndex in x.Retour)
            {
                if (isConserverIndex)
                {
                    if (_Champs.FirstOrDefault(y => y.NomSQL == informationIndex.NomIndex) == null)
                    {
                        listReq.Add(_MoteurSQL.Generer_DROP_INDEX_(nomTable, informationIndex.NomIndex));
                    }
                    else
                    {
                        indexConserves.Add(informationIndex.NomIndex);
                    }
                }
                else
                {
                    listReq.Add(_MoteurSQL.Generer_DROP_INDEX_(nomTable, informationIndex.NomIndex));
                }
            }

            // Nothing to drop is a success without touching the database.
            if (listReq.Count == 0)
            {
                return RetourAvecErreur.OperationReussie;
            }

            try
            {
                foreach (string req in listReq)
                {
                    RetourAvecErreur<int> r = _Connecteur.ExecuterRequete(req, true);
                    if (!r.IsOperationReussie)
                    {
                        NotifierErreurs(new RetourAvecListErreur(r.ToRetourAvecErreur()));
                        return r.ToRetourAvecErreur();
                    }
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                NotifierErreur(e);
                return new RetourAvecErreur(e, false);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Lazy iterator: the connection and reader stay open until enumeration ends or the
        /// enumerator is disposed. One item is yielded per row read. A row rejected by the
        /// in-memory filter yields an item with a null record rather than being skipped, so the
        /// number of items equals the number of rows. An open failure yields a single error item.
        /// </summary>
        public IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements()
        {
            using (RetourAvecErreurDisposable<DbConnection> retDbConnexion = _Connecteur.OuvrirConnexion())
            {
                if (retDbConnexion.IsOperationReussie)
                {
                    // Null table and database names are passed to the select generator.
                    using (RequeteurSQL requete = new RequeteurSQL(new ParametresConnexion(connexion.ConnexionType, TimeSpan.Zero), baseDeDonnee, _MoteurSQL.Generer_SELECT_DW(null, null, filtreGroupeExecution), new List<int>(), false))
                    {
                        RetourAvecErreur retourOpenDr = requete.OuvrirRequete(retDbConnexion.Retour);
                        if (retourOpenDr.IsOperationReussie)
                        {
                            while (requete.Reader.Read())
                            {
                                if (filtreGroupeExecution == null || filtreGroupeExecution.Evaluer(requete.Reader, connexion, baseDeDonnee, Environment.globalEnvironment))
                                {
                                    // The field name list is rebuilt for every accepted row.
                                    List<string> nomChamps = _Champs.Select(x => x.NomSQL).ToList();
                                    Enregistrement enregistrement = _Connecteur.CreerEnregistrement(requete.Reader, nomChamps, true);
                                    yield return new RetourAvecListErreur<Enregistrement>(enregistrement);
                                }
                                else
                                {
                                    yield return new RetourAvecListErreur<Enregistrement>((Enregistrement)null);
                                }
                            }
                        }
                        else
                        {
                            yield return new RetourAvecListErreur<Enregistrement>(retourOpenDr);
                        }
                    }
                }
                else
                {
                    yield return new RetourAvecListErreur<Enregistrement>(retDbConnexion);
                }
            }
        }

        public bool IsSupporteModeSuppressionLigne() => true;

        public bool IsSupporteModeUpdate() => true;

        public bool IsSupporteRenommerTable() => _Connecteur.IsSupporteRenommage();

        public bool IsSupporteBulkCopy() => connexion.IsSupporteBulkCopy;

        /// <summary>
        /// Incremental row counts are reported only for bulk copy on Oracle.
        /// </summary>
        public bool IsBulkCopyRowsCopiedParIncrement() => connexion.IsSupporteBulkCopy && connexion.IsOracle;

        public bool IsToleredErreurs() => isToleredErreurs;

        /// <summary>
        /// Streams the records to the connector through a data reader without building a table in
        /// memory. Column j of a record is read with its indexer, using .NET types derived from
        /// each field's type. If the connection fails, the error goes to OnError and the handler is
        /// never called.
        /// </summary>
        private async Task LancerBulkCopy(IEnumerable<Enregistrement> enregistrements, string nomTable, EventHandler<EventArgs<(int, bool)>> handler)
        {
            using (RetourAvecErreurDisposable<DbConnection> ret = _Connecteur.OuvrirConnexion())
            {
                if (!ret.IsOperationReussie)
                {
                    NotifierErreurs(new RetourAvecListErreur(ret.ToRetourAvecErreur()));
                    return;
                }
                List<String> nomsChamp = _Champs.Select(x => x.NomSQL).ToList();
                List<Type> typesChamp = _Champs.Select(x => EnumChampHelper.ConvertirEnTypeDotNet(x.TypeAvecAgregation)).ToList();
                EnumerableDataReader<Enregistrement> dr = new EnumerableDataReader<Enregistrement>(enregistrements.GetEnumerator(), nomsChamp, _Champs.Count, typesChamp, (z, j) => z[j]);

                await _Connecteur.BulkCopy(ret.Retour, dr, nomTable, nomsChamp, handler, cancellationSource.Token);
                // After a completed, uncancelled copy, the handler gets the reader's final
                // position with the completion flag set to true.
                if (handler != null && !cancellationSource.IsCancellationRequested)
                {
                    handler.Invoke(this, new EventArgs<(int, bool)>((dr.GetPosition(), true)));
                }
            }
        }

        /// <summary>
        /// When bulk copy is not supported, it completes without copying anything. The token source
        /// exists only for the duration of the copy so RollBack can cancel it.
        /// </summary>
        public async Task BulkCopyAsync(IEnumerable<Enregistrement> enregistrements, string nomTable, EventHandler<EventArgs<(int, bool)>> handler)
        {
            cancellationSource = new CancellationTokenSource();
            if (IsSupporteBulkCopy())
            {
                await LancerBulkCopy(enregistrements, nomTable, handler);
            }

            cancellationSource = null;
        }

        /// <summary>
        /// Drop errors and exceptions are reported only when isRaiseError is set.
        /// </summary>
        public void SupprimerTable(string nomTable, bool isRaiseError)
        {
            try
            {
                string query = _MoteurSQL.GenererDROP(nomTable);
                RetourAvecErreur<int> r = _Connecteur.ExecuterRequete(query, false);
                if (!r.IsOperationReussie)
                {
                    if (isRaiseError)
                    {
                        NotifierErreurs(new RetourAvecListErreur(r.ToRetourAvecErreur()));
                    }

                    // With diagnostics active, a second statement is run on the formatted table
                    // name after a failed drop. If that succeeds, an "unable to drop table" error
                    // is reported whatever isRaiseError is.
                    if (GalroVik.FW.Diagnostics.Diagnostics.IsActif)
                    {
                        if (_Connecteur.ExecuterRequete(ResourceStringCache.hh(662907102) + connexion.FormaterNomTableAvecVariables(nomTable, baseDeDonnee, true), false).IsOperationReussie)
                        {
                            NotifierErreurs(new RetourAvecListErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleSupprimerTable, nomTable), r.DetailErreur)));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (isRaiseError)
                {
                    Journal.EcrireException(e);
                    NotifierErreur(e);
                }
            }
        }

        /// <summary>
        /// Failures are both reported through OnError and returned; exceptions are logged as well.
        /// </summary>
        public IRetourAvecErreur CreerTable(string nomTable)
        {
            try
            {
                string requete = _MoteurSQL.GenererCREATE(nomTable);
                RetourAvecErreur<int> x = _Connecteur.ExecuterRequete(requete, true);
                if (!x.IsOperationReussie)
                {
                    NotifierErreurs(new RetourAvecListErreur(x.ToRetourAvecErreur()));
                    return x;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                NotifierErreur(e);
                return new RetourAvecErreur(e, false);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Loops until a generated name can be created. If creation fails, a statement built from
        /// the name is run: when that succeeds, the loop retries with a fresh name, otherwise an
        /// error carrying the name is returned. No retry limit exists in the loop.
        /// </summary>
        public RetourAvecErreur<string> CreerTableTemporaire()
        {
            string nomTemp;
            bool isReessayer;
            do
            {
                isReessayer = false;
                RetourAvecErreur<string> x = GenererNomTableTemporaire();
                if (!x.IsOperationReussie)
                {
                    return x;
                }

                nomTemp = x.Retour;
                if (!CreerTable(nomTemp).IsOperationReussie)
                {
                    string query = ResourceStringCache.hh(662907102) + nomTemp;
                    RequeteurSQL requeteurSuppression = new RequeteurSQL(new ParametresConnexion(connexion.ConnexionType, TimeSpan.Zero), baseDeDonnee, query, new List<int>(), false);
                    RetourAvecErreur retourSuppression = requeteurSuppression.OuvrirRequete();
                    try
                    {
                        if (retourSuppression.IsOperationReussie)
                        {
                            isReessayer = true;
                        }
                        else
                        {
                            return RetourAvecErreurHelper.CreateAvecErreur(nomTemp, retourSuppression.MessageErreur, retourSuppression.DetailErreur);
                        }
                    }
                    catch (Exception e)
                    {
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Developpement, () => e.Message);
                    }
                    finally
                    {
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Developpement, () => "Erreur Creer table");
                        requeteurSuppression.SetEtatExecution(EnumEtatExecution.Aucun);
                    }
                }
            }
            while (isReessayer);

            return RetourAvecErreurHelper.Create(nomTemp);
        }

        /// <summary>
        /// Name is a fixed prefix plus the first six characters of a new GUID string. For example,
        /// a GUID starting "3f2a9c1e-" gives the prefix plus "3f2a9c". The name is checked for
        /// variable usage, then formatted with the database's variables.
        /// </summary>
        private RetourAvecErreur<string> GenererNomTableTemporaire()
        {
            string guid = Guid.NewGuid().ToString();
            string nomTable = ResourceStringCache.hh(662907107) + guid.Substring(0, 6);
            RetourAvecErreur retour = connexion.VerificationAppelsVariables(nomTable);
            return !retour.IsOperationReussie ? new RetourAvecErreur<string>(retour) : connexion.FormaterNomTableAvecVariables(nomTable, baseDeDonnee, true);
        }

        /// <summary>
        /// Aligns the warehouse table with the source fields in three passes: drop columns not in
        /// the source, add source fields not in the table, then fix types. For example, source Id,
        /// Nom, Prix against table Id, Nom, Ancien drops Ancien and adds Prix. Statement results
        /// are not checked, and a failed metadata read ends the method silently.
        /// </summary>
        public void AlterTable(string nomTable)
        {
            RetourAvecErreur<List<MetaChamp>> v3 = _Connecteur.GetMetaChamps(nomTable, false, false);
            if (!v3.IsOperationReussie)
            {
                return;
            }

            List<string> champsSrc = _Champs.Select(x => x.NomSQL).ToList();
            List<string> champsDw = v3.Retour.Select(x => x.Nom).ToList();
            foreach (MetaChamp cdw in v3.Retour.Where(x => !champsSrc.Contains(x.Nom)))
            {
                string req = _MoteurSQL.Generer_ALTER_TABLE_Suppression(nomTable, cdw.Nom);
                _Connecteur.ExecuterRequete(req, true);
            }
            foreach (IChampSQL csrc in _Champs.Where(x => !champsDw.Contains(x.NomSQL)))
            {
                string req = _MoteurSQL.Generer_ALTER_TABLE_Ajout(nomTable, csrc);
                _Connecteur.ExecuterRequete(req, true);
            }

            // Metadata is read again so the type pass sees the columns as they are after the drops
            // and adds.
            RetourAvecErreur<List<MetaChamp>> v6 = _Connecteur.GetMetaChamps(nomTable, false, false);
            if (!v6.IsOperationReussie)
            {
                return;
            }

            v3 = v6;
            foreach (MetaChamp meta in v3.Retour)
            {
                // A column with no matching source field, for example when one of the drops above
                // failed, is skipped.
                IChampSQL x = _Champs.FirstOrDefault(y => y.NomSQL == meta.Nom);
                if (x == null)
                {
                    continue;
                }
                // A column is rewritten when its type is incompatible, its size differs, or its
                // key flag differs from the source field.
                if (!baseDeDonnee.IsTypeCompatible(x.TypeAvecAgregation, meta.Type) || x.Taille != meta.Taille || x.IsClePrimaire != meta.IsPrimaryKey)
                {
                    string req = _MoteurSQL.Generer_ALTER_TABLE_Type(nomTable, x);
                    if (x.IsClePrimaire)
                    {
                        // Key columns get an extra clause appended to the type change.
                        req += ResourceStringCache.hh(662907134);
                    }

                    _Connecteur.ExecuterRequete(req, true);
                }
            }
        }

        public void RenommerTable(string ancienNom, string nouveauNom) => _Connecteur.RenommerTable(ancienNom, nouveauNom);

        /// <summary>
        /// An empty list returns 0 without a query. The generator may split the deletes into
        /// several statements, whose counts are summed, e.g. 500 + 120 gives 620. The first failing
        /// statement is returned, and earlier deletes remain applied.
        /// </summary>
        public RetourAvecErreur<int> SupprimerEnregistrements(string nomTable, List<Enregistrement> idASupprimer)
        {
            if (!idASupprimer.Any())
            {
                return 0;
            }

            int nbLignesSupprimees = 0;
            try
            {
                foreach (string req in _MoteurSQL.Generer_DELETE_MultiLigneAvecDecoupage(nomTable, idASupprimer, true))
                {
                    RetourAvecErreur<int> nb = _Connecteur.ExecuterRequete(req, true);
                    if (!nb.IsOperationReussie)
                    {
                        NotifierErreurs(new RetourAvecListErreur(nb.ToRetourAvecErreur()));
                        return nb;
                    }
                    nbLignesSupprimees += nb.Retour;

                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                NotifierErreur(e);
                return new RetourAvecErreur<int>(e, false);
            }

            return RetourAvecErreurHelper.Create(nbLignesSupprimees);
        }

        /// <summary>
        /// A failed existence check counts as a missing table. Coherence requires the same column
        /// count, a source field for every column by SQL name, and compatible types. Size is
        /// compared only for text fields.
        /// </summary>
        public EnumCoherenceTable IsTableCoherente(string nomTable)
        {
            RetourAvecErreur<bool> retExiste = _Connecteur.IsTableExiste(nomTable);
            if (!retExiste.IsOperationReussie || !retExiste.Retour)
            {
                return EnumCoherenceTable.TableInexistante;
            }

            RetourAvecErreur<List<MetaChamp>> v3 = _Connecteur.GetMetaChamps(nomTable, false, false);
            if (!v3.IsOperationReussie)
            {
                return EnumCoherenceTable.TableIncoherente;
            }

            List<MetaChamp> champs = v3.Retour;
            List<string> champsDW = champs.Select(x => x.Nom).ToList();
            // Counted by Nom, while the loop below matches columns by NomSQL.
            List<string> champsSrc = _Champs.Select(x => x.Nom).ToList();
            if (champsDW.Count != champsSrc.Count)
            {
                return EnumCoherenceTable.TableIncoherente;
            }

            foreach (MetaChamp cdw in champs)
            {
                IChampSQL source = _Champs.GetByNomSQL(cdw.Nom);
                if (source == null)
                {
                    return EnumCoherenceTable.TableIncoherente;
                }

                if (!baseDeDonnee.IsTypeCompatible(source.TypeAvecAgregation, cdw.Type))
                {
                    return EnumCoherenceTable.TableIncoherente;
                }

                if (source.TypeAvecAgregation == EnumChamp.Texte && source.Taille != cdw.Taille)
                {
                    return EnumCoherenceTable.TableIncoherente;
                }
            }

            return EnumCoherenceTable.TableCoherente;
        }

        /// <summary>
        /// Compares key column sets regardless of order: the counts must match and each source key
        /// field must appear among the table's key columns. A failed lookup is returned as an
        /// error, not as false.
        /// </summary>
        public RetourAvecErreur<bool> IsClePrimaireCoherente(string nomTable)
        {
            RetourAvecErreur<List<string>> ret = _Connecteur.GetChampsClePrimaire(nomTable);
            if (!ret.IsOperationReussie)
            {
                return ret.ToRetour<bool>();
            }

            List<IChampSQL> champPK = _Champs.Where(x => x.IsClePrimaire).ToList();
            if (ret.Retour.Count != champPK.Count)
            {
                return false;
            }

            foreach (IChampSQL c in champPK)
            {
                if (ret.Retour.GetByNomOrDefault(c.NomSQL, x => x) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a delete from the field flagged IsDataBaseName and the given names; if no field
        /// is flagged, an empty column name is passed to the generator. Errors are reported only
        /// when raiseError is set.
        /// </summary>
        public void SupprimerEnregistrementsDatabaseNamesInexistants(string nomTable, IEnumerable<string> databaseNames, bool raiseError)
        {
            try
            {
                string nomColonne = string.Empty;
                IChampSQL champIndex = _Champs.FirstOrDefault(x => x.IsDataBaseName);
                if (champIndex != null)
                {
                    nomColonne = champIndex.NomSQL;
                }
                string query = _MoteurSQL.Generer_DELETE_BasedOnValeurs(nomTable, nomColonne, databaseNames, true);
                RetourAvecErreur<int> r = _Connecteur.ExecuterRequete(query, true);
                if (!r.IsOperationReussie & raiseError)
                {
                    NotifierErreurs(new RetourAvecListErreur(r.ToRetourAvecErreur()));
                }
            }
            catch (Exception e)
            {
                if (raiseError)
                {
                    Journal.EcrireException(e);
                    NotifierErreur(e);
                }
            }
        }

        /// <summary>
        /// Without a filter, returns 0 as success and runs nothing. If any filter in the group
        /// cannot be converted to SQL, returns a failure with 0 and runs nothing. Otherwise, one
        /// delete is built from the filter.
        /// </summary>
        public RetourAvecErreur<int> SupprimerEnregistrementsCumul(string nomTable)
        {
            if (filtreGroupeExecution == null)
            {
                return RetourAvecErreurHelper.Create(0);
            }

            if (filtreGroupeExecution.Enumerer().OfType<IFiltreExecution>().Any(x => !x.IsSupporteConversionSQL()))
            {
                return new RetourAvecErreur<int>(0, false, Traduction.rs_FiltreSuppressionNonCompatibleSQL);
            }

            try
            {
                string query = _MoteurSQL.Generer_DELETE(nomTable, filtreGroupeExecution);
                RetourAvecErreur<int> r = _Connecteur.ExecuterRequete(query, true);
                if (!r.IsOperationReussie)
                {
                    NotifierErreurs(new RetourAvecListErreur(r.ToRetourAvecErreur()));
                }

                return r;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                NotifierErreur(e);
                return new RetourAvecErreur<int>(e, false);
            }
        }

        /// <summary>
        /// Adds one parameter per field type, named by formatting the connection's name pattern
        /// with the field's position (0, 1, 2...). Booleans are bound as strings on Firebird, and
        /// unlisted types fall back to string.
        /// </summary>
        protected void AjouterParametreCommande(DbCommand commande, IEnumerable<EnumChamp> champs)
        {
            foreach (IMyIndex<EnumChamp> index in champs.EnumererAvecIndex())
            {
                DbType dbType;
                switch (index.Element)
                {
                    case EnumChamp.Texte:
                        dbType = DbType.String;
                        break;
                    case EnumChamp.Entier:
                        dbType = DbType.Int32;
                        break;
                    case EnumChamp.Decimal:
                        dbType = DbType.Decimal;
                        break;
                    case EnumChamp.Date:
                        dbType = DbType.Date;
                        break;
                    case EnumChamp.Heure:
                        dbType = DbType.Time;
                        break;
                    case EnumChamp.DateHeure:
                        dbType = DbType.DateTime;
                        break;
                    case EnumChamp.Booleen:
                        dbType = connexion.IsFirebird ? DbType.String : DbType.Boolean;
                        break;
                    default:
                        dbType = DbType.String;
                        break;
                }
                string nomParametre = string.Format(connexion.GetFormatNomParametre(), index.Index);
                _Connecteur.AjouterParametre(commande, nomParametre, dbType);
            }
        }

        public bool IsSupporteClePrimaire() => true;

        public IReadOnlyList<IMyIndex<IChampSQL>> IndexClePrimaire => _IndexClePrimaire;

        public bool HasChampAvecClePrimaire() => _Champs.Any(x => x.IsClePrimaire);

        /// <summary>
        /// A null statement from the generator is treated as success without running anything.
        /// </summary>
        public RetourAvecErreur CreerClePrimaire(string nomTable)
        {
            string requete = _MoteurSQL.Generer_PRIMARY_KEY_(nomTable);
            if (requete != null)
            {
                try
                {
                    RetourAvecErreur<int> r = _Connecteur.ExecuterRequete(requete, true);
                    if (!r.IsOperationReussie)
                    {
                        NotifierErreurs(new RetourAvecListErreur(r.ToRetourAvecErreur()));
                        return r.ToRetourAvecErreur();
                    }
                }
                catch (Exception e)
                {
                    Journal.EcrireException(e);
                    NotifierErreur(e);
                    return new RetourAvecErreur(e, false);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        public bool IsSupporteIndex() => true;

        /// <summary>
        /// Passes the names kept by SupprimerIndexs to the generator. Each index raises a progress
        /// message before its statement runs, and the first failure stops the loop.
        /// </summary>
        public RetourAvecErreur CreerIndex(string nomTable)
        {
            IReadOnlyList<(string nomIndex, string reqIndex)> requetesIndex = _MoteurSQL.Generer_CREATE_INDEX_(nomTable, indexConserves);
            if (!requetesIndex.Any())
            {
                return RetourAvecErreur.OperationReussie;
            }

            try
            {
                foreach ((string nomIndex, string reqIndex) in requetesIndex)
                {
                    NotifierProgression(new MessageRessource(EnumMessageRessource.CreationIndex0, new[] { nomIndex }));
                    RetourAvecErreur<int> ret = _Connecteur.ExecuterRequete(reqIndex, true);
                    if (!ret.IsOperationReussie)
                    {
                        NotifierErreurs(new RetourAvecListErreur(ret.ToRetourAvecErreur()));
                        return ret.ToRetourAvecErreur();
                    }
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                NotifierErreur(e);
                return new RetourAvecErreur(e, false);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Builds a key comparer from each key field's type and its position in the record.
        /// </summary>
        public ComparateurClePrimaire GetComparateurClePrimaire() => new ComparateurClePrimaire(_IndexClePrimaire.Select(x => x.Element.TypeAvecAgregation.ToMyIndex(x.Index)).ToList());

        /// <summary>
        /// Cancels any running bulk copy before the subclass rolls back.
        /// </summary>
        public void RollBack()
        {
            cancellationSource?.Cancel();
            InterneRollBack();
        }

        /// <summary>
        /// Only resets the state of the reader opened by InitialiserUpdate; derived classes may
        /// extend it.
        /// </summary>
        public virtual void Dispose() => requeteur?.SetEtatExecution(EnumEtatExecution.Aucun);
    }
}
