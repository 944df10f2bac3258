using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    static int Total(int counter) => BitConverter.ToInt32(File.ReadAllBytes("UNIVTNStatistics.uts"), 8 + 4 * counter);

    static void UntilMenu()
    {
        for (int i = 0; i < 400 && Host.Scene != Host.MenuScene; i++) Host.Frame("");
        Assert.Equal(Host.MenuScene, Host.Scene);
    }

    [Fact]
    public void A_mission_ends_won_or_aborted_and_the_menu_counts_it()
    {
        Run.Folder();
        // Target assistant on; debug mode off, so the end screen counts down.
        File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(new byte[] { 32 + 13, 1, 14, 1 }).ToArray());
        Host.Start(false);
        Host.Frame("space");
        Host.Frame("");
        Host.Frame("return");
        for (int enemy = 0; enemy < 3; enemy++)
        {
            Host.Frame("t");
            for (int i = 0; i < 20; i++) Host.Frame("mouse 0");
            Host.Frame("");
        }
        Assert.True(HUDMapDisplay.endscreen_visible);
        Assert.Equal(1, HUDMapDisplay.escape_mode);
        Assert.Equal(1, TN_Menu.MissionsWon);
        Host.Frame("");
        Assert.Equal(Host.GameScene, Host.Scene);
        UntilMenu();
        Assert.Equal(1, Total(14));
        Assert.Equal(1, Total(15));
        Assert.Equal(2, Total(4) + Total(9));

        Host.Frame("return");
        Assert.False(HUDMapDisplay.endscreen);
        Assert.False(HUDMapDisplay.MAP_is_visible);
        Assert.Equal(0, TN_Menu.MissionsWon);
        Assert.All(Enemies.Enemy_health, h => Assert.True(h >= 1f));
        Host.Frame("escape");
        Host.Frame("");
        Assert.True(HUDMapDisplay.endscreen_visible);
        Assert.Equal(0, HUDMapDisplay.escape_mode);
        UntilMenu();
        Assert.Equal(1, Total(14));
        Assert.Equal(2, Total(15));
        Assert.Equal(0, Host.Exceptions);
    }
}
