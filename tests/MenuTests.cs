using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void Menu_starts_on_the_demo1_data_and_runs_frames()
    {
        Run.Folder();
        Run.Lines("", "", "");
        Assert.Equal(Host.MenuScene, Host.Scene);
        Assert.NotNull(MENURES.HELP_SCREEN);
        Assert.Contains("Demo 1: Files found.", File.ReadAllText("UNIVTNStartupLog.txt"));
    }
}
