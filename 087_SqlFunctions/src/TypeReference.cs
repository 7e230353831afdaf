/*
 * Result of a type lookup; TypeLibraryResolver sets only SystemType and leaves Key and Info null.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class TypeReference{
#line 96 "MIRORELImportLibraryProvider.jul"
 public System.Type SystemType;
#line 97 "MIRORELImportLibraryProvider.jul"
 public string Key;
#line 98 "MIRORELImportLibraryProvider.jul"
 public string Info;
#line hidden
#line 99 "MIRORELImportLibraryProvider.jul"
}}
