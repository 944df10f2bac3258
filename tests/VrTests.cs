using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The VR path, started as `Player --vr`: the hand controllers of the device stand-in.
public class VrTests
{
    // The yaw and pitch that turn a hand (its rig facing yaw 90 in the menu) to point at a spot.
    static string Point(string hand, Vector3 at, float rigYaw)
    {
        Vector3 d = at - GameObject.Find("Menue Controller " + hand).transform.position;
        double yaw = Math.Atan2(d.x, d.z) * 180 / Math.PI - rigYaw, pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI;
        return FormattableString.Invariant($"{hand} yaw={yaw},{hand} pitch={pitch}");
    }

    [Fact]
    public void Menu_hands_browse_click_the_row_they_point_at_and_quit_above_the_head()
    {
        Run.Folder();
        Host.Start(true);
        Host.Frame("");
        Host.Frame("right pad_x=0.9");
        Assert.Equal(5, MENURES.current_mission);
        Host.Frame("");
        // The speed row (12) of the scenery-builder panel at z = -1.
        // The click is seen one frame after the trigger goes down, so the hand keeps pointing.
        string point = Point("right", new Vector3(0.1f, 1f + (463 - 30 * 12) / 512f, -1f), 90f);
        Host.Frame(point + ",right trigger");
        Host.Frame(point);
        Assert.Equal(2, MENURES.RSB_SETTINGS_VALUE[12]);
        Host.Frame("left trigger");
        Assert.False(Application.quitRequested);
        Host.Frame("left trigger,left y=0.6");
        Assert.True(Application.quitRequested);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Game_hands_place_the_arms_fire_jump_select_and_toggle_the_map()
    {
        Run.Folder();
        // Height offset +0.3 m (game setting 6).
        File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(new byte[] { 6, 1 }).ToArray());
        Host.Start(true);
        Host.Frame("space");
        Host.Frame("right grip");
        Host.Frame("");
        Assert.Equal(Host.GameScene, Host.Scene);
        Assert.Equal(0.3f, TN_Menu.hmd_offset);
        Assert.Equal(0.5f, PlayerMovement.hi_add_devel, 5);
        // Landed, the headset stands at head height above the rig; it turns the view.
        Transform rig = GameObject.Find("[CameraRig]").transform;
        for (int i = 0; i < 20; i++) Host.Frame("");
        Assert.Equal(1.7f, Camera.main.transform.position.y - rig.position.y, 3);
        Host.Frame("head yaw=90");
        Assert.Equal(1f, Vector3.Dot(Camera.main.transform.forward, rig.right), 3);

        Transform right = GameObject.Find("Controller right").transform;
        Host.Frame("right yaw=10,right trigger");
        Assert.True(Vector3.Dot(right.forward, GameObject.Find("GO_arm_hand_rechts").transform.forward) > 0.9999f);
        Vector3[] beam = GameObject.Find("GO_SpielerSchuss").GetComponent<MeshFilter>().mesh.vertices;
        Vector3 arm = GameObject.Find("GO_arm_rechts").transform.forward;
        Assert.True(Vector3.Dot((beam[1] - beam[0]).normalized, arm) > 0.999f);
        Assert.True((beam[1] - beam[0]).magnitude > 10f);

        // The left elbow keeps its own last place when the hand is out of reach.
        Transform elbow = GameObject.Find("GO_arm_oben_links").transform;
        Host.Frame("left y=0.1,right y=-0.3");
        float below = elbow.position.y - (Camera.main.transform.position.y - 0.15f);
        Host.Frame("left y=1.5,right y=-0.3");
        Assert.Equal(below + 0.5f, elbow.position.y - (Camera.main.transform.position.y - 0.15f), 3);

        float ground = GameObject.Find("[CameraRig]").transform.position.y;
        for (int i = 0; i < 10; i++) Host.Frame("left trigger");
        Assert.True(GameObject.Find("[CameraRig]").transform.position.y > ground + 1f);

        Host.Frame("right grip");
        Assert.True(Enemies.Enemy_Focus_id >= 0);
        Assert.False(HUDMapDisplay.MAP_is_visible);
        Host.Frame("right pad");
        Assert.True(HUDMapDisplay.MAP_is_visible);

        // The left trigger above the head aborts the mission.
        Assert.False(HUDMapDisplay.endscreen);
        Host.Frame("left trigger,left y=0.6");
        Assert.True(HUDMapDisplay.endscreen);
        Assert.Equal(0, HUDMapDisplay.escape_mode);
        Assert.Equal(0, Host.Exceptions);
    }
}
