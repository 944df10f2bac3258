/*
 * Drives whole runs of the game through Host, calling Host.Frame once per frame with an input name
 * or an empty string, and checks static game state along with the statistics file. Each scenario
 * starts from Run.Folder and a fresh settings file before Host.Start. It reaches the menu through
 * UntilMenu before reading counters, and ends by requiring Host.Exceptions to be zero.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Reads the counter-th 32-bit integer after the file's first 8 bytes, in the machine's byte
    /// order; counter 14, for example, reads bytes 64 to 67. The file is read afresh on each call,
    /// so it reflects the last write.
    /// </summary>
    static int Total(int counter) => BitConverter.ToInt32(File.ReadAllBytes("UNIVTNStatistics.uts"), 8 + 4 * counter);

    static void UntilMenu()
    {
        // Gives the game at most 400 frames to reach the menu and stops as soon as it does; the
        // assertion then fails if the limit ran out first.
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
        // Three rounds of one "t" frame, twenty "mouse 0" frames and one empty frame; after them
        // the end screen must already be showing with escape_mode 1.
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

        // A second mission from the menu, ended with "escape", must give escape_mode 0 and raise
        // only counter 15, leaving counter 14 at 1.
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

        // The joystick button also ends the mission with escape_mode 0, taking counter 15 to 3.
        Host.Frame("return");
        Host.Frame("joystick button 7");
        Host.Frame("");
        Assert.Equal(0, HUDMapDisplay.escape_mode);
        UntilMenu();
        Assert.Equal(3, Total(15));
        Assert.Equal(0, Host.Exceptions);
    }

    // Mission 5's enemies stand in range of the drop point: each hit takes health and shows the
    // helmet's hit noise, until the mission fails and the menu counts the death. Clueless enemies
    // hold their fire.
    [Fact]
    public void Enemies_in_range_fire_until_the_player_dies_unless_they_are_clueless()
    {
        // The first pass runs with the setting at 1, and the second with it at 0; only the second
        // pass's game is still running after the loop.
        foreach (byte clueless in new byte[] { 1, 0 })
        {
            Run.Folder();
            File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(new byte[] { 32 + 15, clueless }).ToArray());
            Host.Start(false);
            Host.Frame("space");
            Host.Frame("");
            Host.Frame("return");
            for (int i = 0; i < 150; i++) Host.Frame("");
            Assert.Equal(clueless == 1, PlayerMovement.PlayerHealth == 100f);
            Assert.Equal(clueless == 1, GameObject.Find("GO_HUDGRIZZLE") == null);
        }
        // Waits up to 2000 frames for the end screen of the run with the setting at 0.
        for (int i = 0; i < 2000 && !HUDMapDisplay.endscreen_visible; i++) Host.Frame("");
        Assert.Equal(2, HUDMapDisplay.escape_mode);
        Assert.Equal(1, TN_Menu.PlayerDeaths);
        UntilMenu();
        Assert.Equal(1, Total(13));
        Assert.Equal(0, Host.Exceptions);
    }
}
