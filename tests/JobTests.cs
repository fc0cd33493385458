using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job the game offers, played through the host's commands.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartConnectsJoinsTheLobbyAndRestoresSettings()
    {
        Do("wait 0.5");
        Assert.True(Saw("hidden canvas NetworkLoading"));
        Assert.True(Saw("label: <color=#00FFF0>Mod Successfully Loaded!</color>"));
        Assert.Equal(100f, PlayerPrefs.GetFloat("Sensitivity"));
        Assert.Equal(3, PlayerPrefs.GetInt("NetworkRegion"));
        Assert.Equal("eu/*", PhotonNetwork.CloudRegion);
        Do("wait 5");
        Assert.True(Saw("label gone: <color=#00FFF0>Mod Successfully Loaded!</color>"));
    }

    [Fact]
    public void SinglePlayerSpawnsThePlayerInAnOfflineRoom()
    {
        SinglePlayer();
        Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
        Assert.NotNull(Player);
        Assert.False(GameManager.gameManager.Menu.GetComponent<Canvas>().enabled);
        Assert.True(Saw("hidden LoadingScreen"));
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void LightingARocketLaunchesItAndItBurstsAboveTheGround()
    {
        SinglePlayer();
        LookDown(0.5f);
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        Assert.NotNull(rocket);
        Do("key E", "wait 2");
        Assert.True(Saw("sound LaunchSound of Rocket(Clone) (Whoosh)"));
        Do("wait 2.5");
        Assert.True(Saw("effect started Burst"));
        Assert.True(Saw("sound BurstSound of Rocket(Clone) (Bang)"));
        Assert.False(rocket);
        Assert.True(Find("Burst").transform.position.y > 10);
    }
}
