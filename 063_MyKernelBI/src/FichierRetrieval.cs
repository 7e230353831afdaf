/*
 * Retrieves a configured file for the base retrieval class. When CheminFichierServeur is not
 * IsVide, construction first runs a Copy between the local access's file path and its server path.
 * Streams are then produced by iterating an enumerator that carries this instance. GetResultAsync
 * resolves the path to use and checks it while impersonating the connection, and Dispose hands
 * cleanup to LibererFichiersTemporaires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe;

internal sealed partial class FichierRetrieval : RecuperationFichierBase
{
    /// <summary>
    /// Manager used in GetResultAsync to resolve the file path.
    /// </summary>
    private readonly GestionnaireFichierSource fileSource;
    /// <summary>
    /// Temporary folder passed in as pathDossierTemporaire; it is the second argument when the path
    /// is resolved.
    /// </summary>
    private readonly string filePath;
    /// <summary>
    /// Identity under which VerifierChemin runs.
    /// </summary>
    private readonly IIdentifiantConnexion connection;
    /// <summary>
    /// Starts empty for each instance and is keyed by string.
    /// </summary>
    private readonly Dictionary<string, FichierTemporaire> temporaryFiles = new Dictionary<string, FichierTemporaire>();

    internal FichierRetrieval(ConfigurationFichier myConfig, GestionnaireFichierSource myManagerFichier, string pathDossierTemporaire, IIdentifiantConnexion myIdentifiantConnexion)
        : base(myConfig)
    {
        fileSource = myManagerFichier;
        filePath = pathDossierTemporaire;
        connection = myIdentifiantConnexion;
        if (!this.GetAccesLocal().CheminFichierServeur.IsVide())
        {
            this.GetAccesLocal().CheminFichier.Copy(this.GetAccesLocal().CheminFichierServeur, CopyArgs.Defaut);
        }
    }

    /// <summary>
    /// The enumerator keeps this instance and the flag, and the stream results come from iterating
    /// it.
    /// </summary>
    protected override IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> InterneGetStream(bool returnStreamOnlyIfDecompressed)
    {
        return new FichierRetrievalEnumerator(-2)
        {
            recuperation = this,
            returnStreamOnlyIfDecompressed = returnStreamOnlyIfDecompressed
        };
    }

    /// <summary>Renvoie le chemin du fichier qui sera utilisé.</summary>
    internal override Task<IRetourAvecErreur> GetResultAsync()
    {
        // The path is resolved in the object initializer before Impersonner is called, so only
        // VerifierChemin runs under the connection identity. The result is wrapped in an already
        // completed task, so the work happens synchronously inside this call.
        return Task.FromResult((IRetourAvecErreur)Impersonator.Impersonner(new Func<RetourAvecErreur>(new FileRecoveryClosureThree
            {
                owner = this,
                resolvedPath = fileSource.Manager.GetCheminFichier(this.GetAccesLocal(), filePath).GetPath(false)
            }.VerifierChemin), connection)
            .Invoke());
    }

    /// <summary>
    /// Cleanup goes through LibererFichiersTemporaires; call Dispose once the streams from this instance are finished
    /// with.
    /// </summary>
    public override void Dispose()
    {
        LibererFichiersTemporaires();
    }

    [Serializable]
    private sealed class FileRecoveryHolder
    {
        /// <summary>
        /// These static fields are not readonly, so any value assigned here is shared by every
        /// FichierRetrieval.
        /// </summary>
        public static Func<string, string> PathTransform;
        public static Action<KeyValuePair<string, FichierTemporaire>> TempFileCleaner;
        public static readonly FichierRetrieval.FileRecoveryHolder Instance = new FichierRetrieval.FileRecoveryHolder();

        public FileRecoveryHolder()
        {
        }
    }

    private sealed class FileRecoveryClosureOne
    {
        public FichierRetrieval owner;
        public string path;

        public FileRecoveryClosureOne()
        {
        }
    }

    private sealed class FichierRetrievalContext
    {
        public string fileName;
        public FichierRetrieval owner;

        public FichierRetrievalContext()
        {
        }
    }

    private sealed partial class FileRecoveryClosureThree
    {
        public FichierRetrieval owner;
        public string resolvedPath;
    }
}
