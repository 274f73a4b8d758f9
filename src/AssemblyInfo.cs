using System.Reflection;
using System.Runtime.CompilerServices;

// Sets the name and version number of this assembly.
[assembly : AssemblyDescription("Test Method Framework")]
[assembly : AssemblyProduct("Agilent Test Method Framework")]
[assembly : AssemblyTitle("Agilent.TMFramework.Sequencing.Design.dll")]
[assembly : AssemblyCompany("Agilent Technologies Inc.")]
[assembly : AssemblyCopyright("© Agilent Technologies, Inc. All Rights Reserved.")]
[assembly : AssemblyCulture("")]
[assembly : AssemblyInformationalVersion("2.1.0.4")]

// The following attribute allows internal types in this assembly to be
// seen by the specified assemblies. Do not remove this.
[assembly : InternalsVisibleTo("Agilent.TMFramework.Sequencing.Design.Tests, PublicKey=0024000004800000940000000602000000240000525341310004000001000100fbedfa66226afee7d278ce827efb845162f8ab5f371382fc790016a00b93db270f5f5b43511e81791f9bb18168cb91f99dbea62dbcc114bfaef2c5e51e7360c694a23f2d3f348a34abe6a5883eac0b42b1ee99d7fb2b543b7e79da8f7b6061c06b044d3de25e3e6b314f6e673719b5115a4773f055132e4f8fe6d79c32881d")]
[assembly : AssemblyVersion("2.1.8910.0")]
