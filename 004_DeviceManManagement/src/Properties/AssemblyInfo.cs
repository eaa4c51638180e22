using System.Runtime.CompilerServices;

// The tests drive the windows through ApplicationContext, which is internal.
[assembly: InternalsVisibleTo("DeviceMan.Tests")]
