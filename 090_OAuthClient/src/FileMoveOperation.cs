/*
 * Moves a file or a directory tree through the file.service taken from the context. Exec resolves
 * the source and destination, stores the context, service, source path and force flag in fields,
 * and treats the source as a file only when GI is true and Ge returns "file". A file goes once to
 * MoveFile, after its destination's parent is checked or created. Any other source goes to
 * MoveDirectory, which recurses through the entries and calls MoveFile for each file.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class FileMoveOperation : MelmeTro.MIRORELOperation
	{
		/// <summary>
		/// These fields are set by Exec before MoveFile or MoveDirectory runs, and those helpers
		/// read them, so the helpers depend on Exec having run first.
		/// </summary>
		internal string sourcePath;

		internal bool sourceIsFile;

		internal bool forceCreate;

		internal MelmeTro.MIRORELContext context;

		internal IFileService fileService;

		public string Info()
		{
			return "<mirorel:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></mirorel:info>";
		}

		public void Exec(MelmeTro.MIRORELContext context)
		{
			this.context = context;
			this.sourceIsFile = false;
			this.forceCreate = MelmeTro.MIRORELUtils.GetAsBool(context.GetInput("force"));
			string source;
			string destination;
			IFileService service;
			try
			{
				source = FileOpsHelper.ReadTextFile(context.MapPath(context.GetInput("source")), "utf-8");
				destination = FileOpsHelper.ReadTextFile(context.MapPath(context.GetInput("destination")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.MIRORELException("file:move", FileOpsHelper.GetErrorMessage(ex));
			}
			// Equal path texts go to ThrowError before the file service is even fetched.
			if (source.Equals(destination))
			{
				FileOpsHelper.ThrowError("The source path must be different from the destination.");
			}
			service = (IFileService)context.GetService("file.service");
			this.fileService = service;
			this.sourcePath = source;
			try
			{
				// Only an existing source whose Ge value is "file" counts as a file; every other
				// kind of source takes the directory branch.
				if (service.GI(this.sourcePath, ""))
				{
					if (service.Ge(this.sourcePath, "").Equals("file"))
					{
						this.sourceIsFile = true;
					}
				}
				else
				{
					FileOpsHelper.ThrowError("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new MelmeTro.MIRORELException("file:move", FileOpsHelper.GetErrorMessage(ex));
			}
			if (this.sourceIsFile)
			{
				// The parent is taken through StringHelper.S up to the last occurrence of
				// PathSeparatorHolder.q(); when q() does not occur, the whole destination is used.
				string directory = destination;
				int separatorIndex = directory.LastIndexOf(PathSeparatorHolder.q());
				if (separatorIndex != -1)
				{
					directory = StringHelper.S(directory, 0, separatorIndex);
				}
				try
				{
					// A missing parent is created with Gp only when force is true; otherwise
					// ThrowError is called before MoveFile runs.
					if (!service.GI(directory, ""))
					{
						if (this.forceCreate)
						{
							service.Gp(directory, "f");
						}
						else
						{
							FileOpsHelper.ThrowError("The destination directory \"" + directory + "\" does not exist.");
						}
					}
					this.MoveFile(this.sourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					FileOpsHelper.ThrowFileError(ex, "Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileOpsHelper.GetErrorMessage(ex) + ".");
				}
			}
			else
			{
				try
				{
					// A destination that exists and is reported as "file" cannot take a
					// directory's contents, so the move is refused.
					if (service.Ge(destination, "").Equals("file") && service.GI(destination, ""))
					{
						FileOpsHelper.ThrowError("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!service.GI(destination, ""))
					{
						if (this.forceCreate)
						{
							service.Gp(destination, "f");
						}
						else
						{
							FileOpsHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					this.MoveDirectory(this.sourcePath, destination);
				}
				catch (System.Exception ex)
				{
					FileOpsHelper.ThrowFileError(ex, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileOpsHelper.GetErrorMessage(ex) + ".");
				}
			}
		}

		private void MoveFile(string source, string destination)
		{
			this.fileService.TI(source, destination, this.forceCreate ? "f" : "");
			this.context.SetOutput("source", source);
			this.context.SetOutput("destination", destination);
			this.context.PushItem(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileOpsHelper.GetTimestamp() + ".");
		}

		private void MoveDirectory(string source, string destination)
		{
			this.fileService.Gp(destination, "f");
			foreach (FileEntry entry in this.fileService.Td(source, "*", "all"))
			{
				string target = destination + PathSeparatorHolder.q() + entry.B;
				if (entry.V.Equals("dir"))
				{
					// A subdirectory is moved in full before its own item is pushed, so items for
					// its children come before the item for the directory.
					this.MoveDirectory(entry.N, target);
					this.context.SetOutput("source", entry.N);
					this.context.SetOutput("destination", target);
					this.context.PushItem(entry.N, "Directory \"" + entry.N + "\" was moved to \"" + target + "\" on " + FileOpsHelper.GetTimestamp() + ".");
				}
				else if (entry.V.Equals("file"))
				{
					this.MoveFile(entry.N, target);
				}
			}
			// GC runs on the source only after every entry has been handled; entries whose V is
			// neither "dir" nor "file" are skipped.
			this.fileService.GC(source, "");
		}
	}
}
