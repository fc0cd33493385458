using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

/// <summary>One short test for each job the game offers (DESIGN.md's list), played through the host's commands.</summary>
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
    public void TutorialLoadsSceneOneOfflineAndItsPauseButtonReturns()
    {
        Do("wait 0.5", "ui Menu UI_OnTutorialClicked", "wait 1.5");
        Assert.True(Saw("loading scene 1"));
        Assert.Null(GameManager.gameManager.Menu);
        Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
        Assert.NotNull(Player);
        Do("key Escape", "ui PauseMenu UI_OnTutorialMenuClicked", "wait 1");
        Assert.True(Saw("loading scene 0"));
        Assert.True(GameManager.gameManager.Menu.GetComponent<Canvas>().enabled);
        Assert.False(PhotonNetwork.InRoom || PhotonNetwork.OfflineMode);
        Assert.False(Find("NetworkLoading").GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void NicknameIsSavedUsedAndRestored()
    {
        Do("wait 0.5");
        Assert.Equal("IM A MODDER AND EAT FISH EVERY DAY", PhotonNetwork.NickName);
        Do("type Nickname Alice", "ui Menu UI_ChangeNickname");
        Assert.Equal("Alice", PlayerPrefs.GetString("Nickname"));
        SinglePlayer();
        Assert.True(Saw("text NameTag of Player(Clone): Alice"));
        Host.Start();
        Do("wait 0.5");
        Assert.Equal("Alice", Find("Nickname").GetComponent<TMPro.TMP_InputField>().text);
        Assert.Equal("Alice", PhotonNetwork.NickName);
    }

    [Fact]
    public void AnotherPlayersRoomIsListedAndJoinedWithItsPassword()
    {
        Do("wait 0.5", "peer room Other pw", "wait 0.1", "ui Menu UI_EnableMenu 2");
        Do("type RoomPassword nope", "ui Other OnClicked", "wait 0.5");
        Assert.True(Saw("shown PasswordIncorrect"));
        Assert.False(PhotonNetwork.InRoom);
        Do("type RoomPassword pw", "ui Other OnClicked", "wait 1");
        Assert.Equal("Other", PhotonNetwork.CurrentRoom.Name);
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.NotNull(Player);
    }

    [Fact]
    public void PlayerListShowsPlayersKicksAndRemovesLeavers()
    {
        CreateRoom("Party", "");
        Do("peer join Bob", "peer join Carl", "wait 0.1", "key T");
        Assert.True(GameManager.gameManager.PlayerMenu.enabled);
        Assert.NotNull(Host.Clickable("Bob"));
        Do("ui Bob UI_OnClicked", "wait 0.1", "peer leave Carl", "wait 0.1");
        Assert.Equal(new[] { PhotonNetwork.NickName }, PhotonNetwork.CurrentRoom.Players.Values.Select(p => p.NickName));
        Assert.Single(All<PlayerListingSingle>());
    }

    [Fact]
    public void ChatSendsEscapedMessagesAnnouncesPlayersAndFades()
    {
        CreateRoom("Party", "");
        Do("peer join Bob", "wait 0.1", "key Y");
        Assert.False(Player.GetComponent<PlayerMovement>().enabled);
        Do("type ChatInput <b>hi</b>", "key Return", "peer leave Bob", "wait 0.1");
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
        Assert.Equal("server:<color=green>Bob joined the game</color>\n" + PhotonNetwork.NickName + ":<\u200Bb>hi<\u200B/b>\n"
            + "server:<color=red>Bob left the game</color>\n", Find("ChatText").GetComponent<TMPro.TMP_Text>().text);
        Do("wait 20");
        Assert.Equal(0, Find("Chat").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AdminMenuShowsOwnershipSwitchesDayAndNightAndCleansTheMap()
    {
        SinglePlayer();
        Assert.Equal("Bruh Ur Owner Damn", Find("AdminText").GetComponent<TMPro.TMP_Text>().text);
        LookDown(0.5f);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Do("key T", "ui PlayerMenu UI_OnDayClick");
        var sky = (HDRISky)Field(GameManager.gameManager, "sky");
        Assert.Equal(16f, sky.exposure.value);
        Assert.Equal("DaySky", sky.hdriSky.value.name);
        Do("ui PlayerMenu UI_OnDayClick");
        Assert.Equal(11f, sky.exposure.value);
        Do("ui PlayerMenu UI_OnCleanMap", "wait 0.1");
        Assert.False(cake);
    }

    [Fact]
    public void OptionsAreAppliedSavedAndReachThePlayersLook()
    {
        Do("wait 0.5", "ui Menu UI_EnableMenu 1", "ui Volume value 0.5", "ui Sensitivity value 250", "ui Quality value 2",
            "ui Resolution value 4", "ui ChatSize value 1.5", "ui Region value 11");
        Assert.True(Saw("mixer Volume = -6.02") && Saw("quality level 2") && Saw("resolution 1280x720"));
        Assert.Equal(1.5f, Find("Chat").transform.localScale.x);
        Assert.Equal("us/*", PhotonNetwork.CloudRegion);
        Host.Start();
        Do("wait 0.5");
        Assert.Equal(250f, Find("Sensitivity").GetComponent<UnityEngine.UI.Slider>().value);
        Assert.Equal(4, Find("Resolution").GetComponent<TMPro.TMP_Dropdown>().value);
        Assert.Equal(11, Find("Region").GetComponent<TMPro.TMP_Dropdown>().value);
        SinglePlayer();
        Assert.Equal(250f, Player.GetComponentInChildren<LookWithMouse>().mouseSensitivity);
    }

    [Fact]
    public void SpawnMenuFiltersAndSpawnsWhereThePlayerLooks()
    {
        SinglePlayer();
        LookDown(0.5f);
        Do("key Q", "ui Rockets UI_OnClick");
        Assert.True(GameManager.gameManager.SpawnMenuHandler.MainCanvas.enabled);
        Assert.Equal(12, ((System.Collections.IList)Field(GameManager.gameManager.SpawnMenuHandler, "instantiatedFloaters")).Count);
        Do("type SearchRockets sky", "ui SpawnMenu UI_FilterByName 1");
        Assert.Equal(new[] { "Sky Rocket" }, All<Floater>().Select(f => f.Label));
        Do("ui SpawnMenu UI_FilterByClass 0");
        Assert.DoesNotContain(All<Floater>(), f => f.FireworkClass != FireworkClass.F1);
        Do("ui SpawnMenu UI_FilterByClass 1", "ui \"Sky Rocket\" UI_OnClick", "key Q");
        var rocket = Find("Rocket(Clone)");
        Assert.InRange(rocket.transform.position.y, -0.01f, 0.01f);
        Assert.InRange(rocket.transform.position.z, 1.2f, 1.5f);
    }

    [Fact]
    public void LightingARocketLaunchesItAndItBurstsAboveTheGround()
    {
        SinglePlayer();
        LookDown(0.5f);
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        Do("key E", "wait 2");
        Assert.True(Saw("shown FuseSpark") && Saw("sound FuseSound of Rocket(Clone) (Hiss)"));
        Assert.True(Saw("sound LaunchSound of Rocket(Clone) (Whoosh)"));
        Do("wait 2.5");
        Assert.True(Saw("effect started Burst") && Saw("light on Flash of Rocket(Clone)"));
        Assert.True(Saw("sound BurstSound of Rocket(Clone) (Bang)"));
        Assert.False(rocket);
        Assert.True(Find("Burst").transform.position.y > 10);
    }
}
