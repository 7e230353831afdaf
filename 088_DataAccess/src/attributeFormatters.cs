/*
 * Empty subclasses that make existing formatters available under more type names. Each one
 * inherits all its behaviour from its base class and adds nothing.
 */
namespace DataAccess {
	
	internal class DirectoryNameAlias:DirectoryName {}
	internal class DivideAlias:Divide {}
	internal class FileCreationTimeAlias:FileCreationTime {}
	internal class FileExtensionAlias:FileExtension {}
	internal class FileModifiedAlias:FileLastWriteTime {}
	internal class FileNameAlias:FileName {}
	internal class FileSizeAlias:FileSize {}
	internal class FormatterAliasH:IndexOfFormatter {}
	internal class AbsolutePathAlias:AbsolutePath {}
	internal class GuidAlias:IsGreaterFormatter {}
}
