/*
 * Resolves type names through imported libraries and then through a parent resolver.
 * RegisterImport looks a library up in the configuration source, keeps each found library once,
 * and records an alias and namespace pair when a namespace is given. FindType first tries the
 * alias imports, newest registration first. It then asks each registered library for the full name
 * in registration order, and finally the parent resolver, returning the first non-null
 * TypeReference.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class ImportedLibraryResolver : ILibraryResolver{
#line hidden
#line 11 "MIRORELImportLibraryLoader.jul"
/// <summary>
/// Distinct libraries in the order they were first registered; FindInLibraries searches them with
/// the name exactly as given.
/// </summary>
ObjectList libraries;
#line 12 "MIRORELImportLibraryLoader.jul"
ConfigurationSource source;
#line 13 "MIRORELImportLibraryLoader.jul"
/// <summary>
/// Last stop for FindType; it is called without a null check, so the constructor needs a non-null
/// parent.
/// </summary>
ILibraryResolver fallback;
#line 15 "MIRORELImportLibraryLoader.jul"
/// <summary>
/// ImportEntry items in registration order; FindInImports walks them backwards.
/// </summary>
ObjectList imports;
#line 17 "MIRORELImportLibraryLoader.jul"
public ImportedLibraryResolver(ILibraryResolver parent,ConfigurationSource configuration){
#line 18 "MIRORELImportLibraryLoader.jul"
imports=new ObjectList();
#line 19 "MIRORELImportLibraryLoader.jul"
libraries=new ObjectList();
#line 21 "MIRORELImportLibraryLoader.jul"
fallback=parent;
#line 22 "MIRORELImportLibraryLoader.jul"
source=configuration;
#line hidden
#line 23 "MIRORELImportLibraryLoader.jul"
}
#line 26 "MIRORELImportLibraryLoader.jul"
public void RegisterImport(string library,string namespaceName,string alias){
#line 27 "MIRORELImportLibraryLoader.jul"
ConfigurationSource found=source.WZ(library);
#line 29 "MIRORELImportLibraryLoader.jul"
// A library that cannot be found fails the import with a ProviderException instead of being
// skipped.
if(found==null)
#line 30 "MIRORELImportLibraryLoader.jul"
throw new ProviderException("mirorel:import","Could not find the library '"+library+"'.");
#line 32 "MIRORELImportLibraryLoader.jul"
if(!libraries.Contains(found))
#line 33 "MIRORELImportLibraryLoader.jul"
 libraries.Add(found);
#line hidden
#line 34 "MIRORELImportLibraryLoader.jul"
// A null alias is stored as empty, so FindInImports can call Equals on every entry's alias.
// Imports with an empty alias serve names that have no dotted prefix.
if(alias==null)
#line 35 "MIRORELImportLibraryLoader.jul"
 alias="";
#line 37 "MIRORELImportLibraryLoader.jul"
// With a blank namespace the library stays searchable by full name, but no alias entry is added.
if(!MirorelUtils.IsBlank(namespaceName))
#line 38 "MIRORELImportLibraryLoader.jul"
 imports.Add(new ImportEntry(alias,namespaceName,found));
#line hidden
#line 39 "MIRORELImportLibraryLoader.jul"
}
#line 41 "MIRORELImportLibraryLoader.jul"
private TypeReference FindInLibraries(string name,int kind){
#line 42 "MIRORELImportLibraryLoader.jul"
for(int index=0;index<libraries.GetCount();index++){
#line 44 "MIRORELImportLibraryLoader.jul"
 TypeReference reference=((ConfigurationSource)libraries.Fetch(index)).FindType(name,kind);
#line 45 "MIRORELImportLibraryLoader.jul"
 if(reference!=null)
#line 46 "MIRORELImportLibraryLoader.jul"
  return reference;
#line hidden
#line 47 "MIRORELImportLibraryLoader.jul"
}
#line hidden
#line 49 "MIRORELImportLibraryLoader.jul"
return null;
#line hidden
#line 50 "MIRORELImportLibraryLoader.jul"
}
#line 53 "MIRORELImportLibraryLoader.jul"
public TypeReference FindType(string name,int kind){
#line 54 "MIRORELImportLibraryLoader.jul"
TypeReference reference=null;
#line 56 "MIRORELImportLibraryLoader.jul"
string prefix="",rest=name;
#line 57 "MIRORELImportLibraryLoader.jul"
int dot=name.IndexOf('.');
#line 58 "MIRORELImportLibraryLoader.jul"
// Only a dot after index 0 splits the name; with no dot, or a leading one, prefix stays empty and
// rest is the whole name.
if(dot>0){
#line 60 "MIRORELImportLibraryLoader.jul"
 prefix=StringHelper.e(name,0,dot);
#line 61 "MIRORELImportLibraryLoader.jul"
 rest=StringHelper.Y(name,dot+1);
#line hidden
#line 62 "MIRORELImportLibraryLoader.jul"
}
#line 64 "MIRORELImportLibraryLoader.jul"
// prefix is never null here, so the import search always runs first. Example: "Row", with an
// import of namespace "Data" under an empty alias, asks that library for "Data.Row" before any
// library is asked for "Row".
if(prefix!=null)
#line 65 "MIRORELImportLibraryLoader.jul"
 reference=FindInImports(prefix,rest,kind);
#line 67 "MIRORELImportLibraryLoader.jul"
if(reference==null)
#line 68 "MIRORELImportLibraryLoader.jul"
 reference=FindInLibraries(name,kind);
#line 70 "MIRORELImportLibraryLoader.jul"
if(reference==null)
#line 71 "MIRORELImportLibraryLoader.jul"
 reference=fallback.FindType(name,kind);
#line hidden
#line 73 "MIRORELImportLibraryLoader.jul"
return reference;
#line hidden
#line 74 "MIRORELImportLibraryLoader.jul"
}
#line 76 "MIRORELImportLibraryLoader.jul"
private TypeReference FindInImports(string alias,string typeName,int kind){
#line 77 "MIRORELImportLibraryLoader.jul"
// Walking backwards lets a later import with the same alias shadow an earlier one. The earlier one
// is still tried if the later library lacks the type.
for(int index=imports.GetCount()-1;index>=0;index--){
#line 79 "MIRORELImportLibraryLoader.jul"
 ImportEntry entry=(ImportEntry)imports.Fetch(index);
#line 80 "MIRORELImportLibraryLoader.jul"
 if(entry.alias.Equals(alias)){
#line 82 "MIRORELImportLibraryLoader.jul"
  string fullName=entry.namespaceName+"."+typeName;
#line 83 "MIRORELImportLibraryLoader.jul"
  TypeReference reference=entry.library.FindType(fullName,kind);
#line 84 "MIRORELImportLibraryLoader.jul"
  if(reference!=null)
#line 85 "MIRORELImportLibraryLoader.jul"
   return reference;
#line 86 "MIRORELImportLibraryLoader.jul"
 }
#line hidden
#line 87 "MIRORELImportLibraryLoader.jul"
}
#line hidden
#line 89 "MIRORELImportLibraryLoader.jul"
return null;
#line hidden
#line 90 "MIRORELImportLibraryLoader.jul"
}
#line 99 "MIRORELImportLibraryLoader.jul"
/// <summary>
/// Record of one import: the alias it answers to, the namespace placed before names looked up under
/// it, and the library that holds them.
/// </summary>
internal sealed class ImportEntry{
#line hidden
#line 101 "MIRORELImportLibraryLoader.jul"
public ConfigurationSource library;
#line 105 "MIRORELImportLibraryLoader.jul"
public string namespaceName;
#line 108 "MIRORELImportLibraryLoader.jul"
public string alias;
#line 110 "MIRORELImportLibraryLoader.jul"
public ImportEntry(string entryAlias,string entryNamespace,ConfigurationSource entryLibrary){
#line 111 "MIRORELImportLibraryLoader.jul"
alias=entryAlias;
#line 112 "MIRORELImportLibraryLoader.jul"
namespaceName=entryNamespace;
#line 113 "MIRORELImportLibraryLoader.jul"
this.library=entryLibrary;
#line hidden
#line 114 "MIRORELImportLibraryLoader.jul"
}
#line hidden
}
#line hidden
}}
