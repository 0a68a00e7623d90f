using System;
using System.IO;
using Rhino;
using Rhino.ApplicationSettings;
using Xunit;

// The commands share the console and Rhino's settings, so they run one at a time in this class.
public class CommandTests
{
    static string Run(string input)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        RhinoApp.Main(new[] { typeof(CompilerPlugin).Assembly.Location });
        return output.ToString();
    }

    [Fact]
    public void ToggleGumballSnapFlipsTheSettingAndBack()
    {
        string output = Run("ToggleGumballSnap\nToggleGumballSnap\n");
        Assert.Equal("Command: Snappy gumball on\nCommand: Snappy gumball off\nCommand: ", output);
        Assert.False(ModelAidSettings.SnappyGumballEnabled);
    }
}
