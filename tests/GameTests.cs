using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    static Vector3 Rig => GameObject.Find("[CameraRig]").transform.position;

    [Fact]
    public void Return_loads_the_mission_and_the_player_walks_on_the_terrain()
    {
        Run.Game();
        Vector3 drop = Rig;
        Assert.Equal(RES.MISS_droppoint.y, drop.x);
        Assert.Equal(RES.MISS_droppoint.x, drop.z);
        Assert.Equal(PrepareTerrain.READ_HIGH(drop.x, drop.z) + 2f, drop.y, 3);
        for (int i = 0; i < 30; i++) Host.Frame("Vertical=1,Mouse X=0.5");
        Assert.Equal(0, Host.Exceptions);
        Vector3 now = Rig;
        Assert.True((now - drop).magnitude > 1f);
        Assert.Equal(PrepareTerrain.READ_HIGH(now.x, now.z) + 2f, now.y, 1);
    }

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
