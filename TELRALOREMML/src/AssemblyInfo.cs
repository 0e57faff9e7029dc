using System.Reflection;
using System.Runtime.CompilerServices;

// The product name is the window title (MainWindow_Load), the data folder name (EMNode.ApplicationDataPath)
// and what VersionDialog shows.
[assembly: AssemblyTitle("ｅモニター監視ソフト for LAN")]
[assembly: AssemblyProduct("ｅモニター監視ソフト for LAN")]
[assembly: AssemblyCompany("Telralor Electric Inc")]
[assembly: AssemblyCopyright("Copyright © 2009 Telralor Electric Inc")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("EMML.Tests")]
