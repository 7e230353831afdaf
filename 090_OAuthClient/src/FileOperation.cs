/*
 * Carries out DeleteFile, CopyFile or MoveFile on storage opened from a derived connection. Exec
 * first builds csvFileConnection from a copy of the input item and creates a StorageBase for it.
 * It then maps each input path through GetObjectName, which reads csvFileConnection, so
 * GetCSVConnection must run before it. The outcome is reported as a Success output pushed in a
 * finally block, which also calls the storage's On(). Two kinds of error are rethrown with code
 * 500; any other error sets Success to false.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
    // Summary:
    //     Implements the DeleteFile, CopyFile and MoveFile operations.
    internal class FileOperation : CsvOperationBase, MIRORELOperation
    {
        /// <summary>
        /// Set only by GetCSVConnection and read by Exec and GetObjectName.
        /// </summary>
        private ConnectionContext csvFileConnection;

        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            Setup(rsbcontext, false);
            GetCSVConnection(rsbcontext, rsbcontext.GetInputItem());
            StorageBase csvFileMetadBuilder = ConnectionFactory.GetInstance().CreateStorage(csvFileConnection);

            // Holds the root prefix string of the derived URI, not a flag; it is passed on as
            // rootPath to GetObjectName.
            string isDirectory = PathResolver.GetRootPrefix(csvFileConnection.GetUri());
            string operation = rsbcontext.GetInput("operation");
            bool success = true;
            try
            {
                if (StringUtil2.Tk(isDirectory))
                {
                    ((IConnection)rsbcontext.GetObject("connection")).D(OperationKinds.DiskIoKeyword, operation);
                }
                // An operation name matching none of the three leaves success true, so Success
                // reports True with nothing done.
                if (StringUtil2.kC(operation, "DeleteFile"))
                {
                    // Only DeleteFile takes its result from the storage call; copy and move count
                    // as successful unless they throw.
                    success = csvFileMetadBuilder.nJQ(new StorageItem(csvFileConnection.GetConnectionType(), GetObjectName(rsbcontext.GetInput("Path"), isDirectory)));
                }
                else
                {
                    string source = GetObjectName(rsbcontext.GetInput("SourcePath"), isDirectory);
                    string target = GetObjectName(rsbcontext.GetInput("DestinationPath"), isDirectory);

                    if (StringUtil2.kC(operation, "CopyFile"))
                    {
                        csvFileMetadBuilder.hp(new StorageItem(csvFileConnection.GetConnectionType(), source), new StorageItem(csvFileConnection.GetConnectionType(), target));
                    }
                    else if (StringUtil2.kC(operation, "MoveFile"))
                    {
                        csvFileMetadBuilder.hI(new StorageItem(csvFileConnection.GetConnectionType(), source), new StorageItem(csvFileConnection.GetConnectionType(), target));
                    }
                }
            }
            catch (Exception e)
            {
                string message = StringUtil2.wZ(e);
                // The first check builds the same message text for the current operation; for
                // example, MoveFile gives: The provider does not allow the "MoveFile" operation.
                if (StringUtil2.En(message, StringUtil2.ui("The provider does not allow the \"{0}\" operation.", operation), true))
                {
                    throw new MelmeTro.MIRORELException("500", StringUtil2.ui("The provider does not allow the \"{0}\" operation.", operation));
                }
                if (StringUtil2.En(message, "operation is not supported", true))
                {
                    throw new MelmeTro.MIRORELException("500", message);
                }
                success = false;
            }
            finally
            {
                // Runs for rethrown errors as well, so an item is pushed even when Exec ends with
                // an exception; a failure before the try skips this block entirely.
                rsbcontext.SetOutput("Success", StringUtil2.Tc(success));
                rsbcontext.PushItem();
                csvFileMetadBuilder.On();
            }
        }

        public String Info()
        {
            return null;
        }

        private void GetCSVConnection(MelmeTro.MIRORELContext rsbcontext, MelmeTro.MIRORELItem input)
        {
            try
            {
                IConnection baseCon = ((IConnection)rsbcontext.GetObject("connection"));

                // Clone input item to ensure that any conversions made to the settings don't persist them to the input item
                MelmeTro.MIRORELItem st = rsbcontext.CreateItem();
                // The URI is resolved from the original input before the copy is made, and is then
                // written over whatever URI Ji copied into st.
                String fileURI = PathResolver.GetConnectionUri(baseCon, input);
                StringUtil2.Ji(input, st, false);
                st.SetAttr("URI", fileURI);
                ProviderUtilities.ApplyConnectionAttributes(st, baseCon);
                PathResolver.ConfigureConnection(rsbcontext, st, baseCon);

                csvFileConnection = new ConnectionContext(rsbcontext, st);
            }
            catch (Exception e)
            {
                throw new MelmeTro.MIRORELException("", StringUtil2.wZ(e));
            }
        }

        /// <summary>
        /// Three cases. When Tk holds for rootPath, a path that passes Ef with "/" or "\" gets the
        /// connection path prepended by plain concatenation, and any other path is returned
        /// unchanged. A path passing Ef with rootPath goes through JE with rootPath and "".
        /// Anything else is joined to the connection path by CombinePath.
        /// </summary>
        private String GetObjectName(String path, String rootPath)
        {
            if (StringUtil2.Tk(rootPath))
            {
                if (StringUtil2.Ef(path, "/", true) || StringUtil2.Ef(path, "\\", true))
                {
                    return csvFileConnection.GetPath() + path;
                }
                else
                {
                    return path;
                }
            }
            else if (StringUtil2.Ef(path, rootPath, true))
            {
                return StringUtil2.JE(path, rootPath, "");
            }
            else
            {
                return PathResolver.CombinePath(csvFileConnection.GetPath(), path);
            }
        }
    }
}
