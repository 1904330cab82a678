using System.Reflection;

// The About tab shows this version. Application.LocalUserAppDataPath is named after company,
// product and version, and AppSettings keeps settings.xml in the company's folder.
[assembly: AssemblyTitle("Feed Viewer")]
[assembly: AssemblyCompany("Feed Viewer")]
[assembly: AssemblyProduct("Feed Viewer")]
[assembly: AssemblyVersion("1.0.0.0")]
