using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

// Review the values of the assembly attributes

[assembly : AssemblyTitle("SmartFieldPackEditor")]
[assembly : AssemblyDescription("SmartFieldPackEditor is a .NET control which provides an easy way to watermark a maskable textbox. Using simple fields such as labels, combo lists, check boxes, text boxes ..., you can build from an interactive watermark such as \"choose date : up to you to insert numbers for creating dates\", or simple fields such as a label with your customer's address ...")]
[assembly : AssemblyConfiguration("")]
[assembly : AssemblyCompany("RenbeTra")]
[assembly : AssemblyProduct("SmartFieldPackEditor")]
[assembly : AssemblyCopyright("Copyright ©  RenbeTra 2001")]
[assembly : AssemblyTrademark("")]
[assembly : AssemblyCulture("")]		

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//


[assembly : AssemblyVersion("1.4.0.74")]

[assembly: AssemblyDefaultAlias("SmartFieldPackEditor")]
