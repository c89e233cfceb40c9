// Stand-in for WPF's PresentationFramework (not in Mono), copied beside the tests only: it holds the one
// type that 007's ApplicationControllers names in a field (MainFrame), so that class loads under Mono.
// Nothing in it draws; on Windows the framework's own assembly is loaded instead.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Controls
{
    public class UserControl
    {
    }
}
