using Rhino.PlugIns;

public class CompilerPlugin : PlugIn
{
    public static void LoadLibraries()
    {
        // No library module ships with this plug-in: its scripts import only Rhino and scriptcontext.
    }
}
