using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

/// <summary>
/// Exposes assembly attribute values as constants so code can read them without reflection. Being
/// const, each value is copied into the using code at compile time, so a change here takes effect
/// only where that code is recompiled, which for an internal class means this assembly.
/// </summary>
internal sealed class ThisAssembly
{

    /// <summary>
    /// Specifies the Root Namespace value.
    /// </summary>
    internal const string RootNamespace = "Ralsatra.ApplicationFramework";
    /// <summary>
    /// Specifies the Assembly Version value.
    /// </summary>
    internal const string AssemblyVersion = "1.1.1.0";
    /// <summary>
    /// Specifies the Assembly FileVersion value.
    /// </summary>
    internal const string FileVersion = "1.1.1.354";
    /// <summary>
    /// Specifies the Package Version value.
    /// </summary>
    internal const string PackageVersion = "1.1.1.605";
    /// <summary>
    /// Specifies the Assembly Company value.
    /// </summary>
    internal const string Company = "RALSATRA GmbH, Sampleton, Exampleland";
    /// <summary>
    /// Specifies the Assembly Product value.
    /// </summary>
    internal const string Product = "RALSATRA Application Framework for RGAM 2.0";
    /// <summary>
    /// Specifies the Assembly Copyright value.
    /// </summary>
    internal const string Copyright = "Copyright © 2012 RALSATRA GmbH, Sampleton, Exampleland";
    /// <summary>
    /// Specifies the Assembly Title value.
    /// </summary>
    internal const string AssemblyTitle = "";
    /// <summary>
    /// Specifies the Assembly Description value.
    /// </summary>
    internal const string AssemblyDescription = "";
    /// <summary>
    /// Specifies the Assembly Trademark value.
    /// </summary>
    internal const string AssemblyTrademark = "";
    /// <summary>
    /// Specifies the Assembly Configuration value.
    /// </summary>
    internal const string AssemblyConfiguration = "";
    /// <summary>
    /// Specifies the Assembly BuildDate value.
    /// </summary>
    internal const string BuildDate = "Tue Nov 15 14:53:37 CET 2011";
    /// <summary>
    /// Specifies the Assembly BuildNumber value.
    /// </summary>
    internal const string BuildNumber = "354";
    /// <summary>
    /// Specifies the Assembly BuildTimestamp value.
    /// </summary>
    internal const string BuildTimestamp = "2011/11/15 14:08:11";
    /// <summary>
    /// Specifies the Assembly RevisionNumber value.
    /// </summary>
    internal const string RevisionNumber = "605";


    /// <summary>
    /// Private so the class cannot be instantiated. It only carries constants, and being sealed it
    /// cannot be derived from.
    /// </summary>
    ThisAssembly() { }

}
