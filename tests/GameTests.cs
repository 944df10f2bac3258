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
}
