/*
 * Runs the plug-in's commands through the stub command line. Run feeds the typed input to the
 * console, captures what is written, and calls RhinoApp.Main with the plug-in assembly's path
 * followed by object names. Main returns once the input runs out, so each test can then check the
 * output, the gumball setting and the names left on the active document's objects.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.ApplicationSettings;
using Xunit;

// The commands share the console and Rhino's settings, so they run one at a time in this class.
public class CommandTests
{
    static string Run(string input, params string[] objectNames)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        RhinoApp.Main(objectNames.Prepend(typeof(CompilerPlugin).Assembly.Location).ToArray());
        return output.ToString();
    }

    [Fact]
    public void ToggleGumballSnapFlipsTheSettingAndBack()
    {
        string output = Run("ToggleGumballSnap\nToggleGumballSnap\n");
        Assert.Equal("Command: Snappy gumball on\nCommand: Snappy gumball off\nCommand: ", output);
        Assert.False(ModelAidSettings.SnappyGumballEnabled);
    }

    static string[] Names()
    {
        return RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).Select(o => o.Attributes.Name).ToArray();
    }

    [Fact]
    public void NameToolsNamesTheSelectedObjects()
    {
        string output = Run("NameTools\nWall\n", "Box", "Cone");
        Assert.Equal("Command: Name for 2 objects: 2 objects named Wall\nCommand: ", output);
        Assert.Equal(new[] { "Wall", "Wall" }, Names());
    }

    [Fact]
    public void NameToolsNamesNothingWithoutAnAnswerOrObjects()
    {
        // An empty answer to the prompt cancels, so the names given after the path stay on both
        // objects.
        Assert.Equal("Command: Name for 2 objects: Command: ", Run("NameTools\n\n", "Box", "Cone"));
        Assert.Equal(new[] { "Box", "Cone" }, Names());
        // With no names after the path the document holds no objects, so the command asks for no
        // name.
        Assert.Equal("Command: No objects are selected.\nCommand: ", Run("NameTools\n"));
    }
}
