/*
 * Checks the timing, cleanup and refusal rules beneath the jobs, mostly by comparing game times
 * that At parses from logged lines. Each fact starts from a fresh scene and places fireworks with
 * Spawn and Turn. It then waits and reads the log, private fields through Field, or components
 * directly. Several also check that no logged line contains "exception".
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void AFuseBurnsForItsTimeAndACakeFiresEveryShotAfterIt()
    {
        SinglePlayer();
        LookDown(0.5f);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        var fuse = cake.GetComponentInChildren<Fuse>();
        Do("key E", "wait 3");
        // burn is the time from the fuse sound to the fuse effect stopping, expected 1 to 1.52 s.
        // The fuse's texture offset is expected to end between -0.37 and -0.33.
        float burn = At("effect stopped FuseEffect") - At("sound FuseSound of Cake(Clone)");
        Assert.InRange(burn, 1, 1.52f);
        Assert.InRange(fuse.GetComponent<MeshRenderer>().sharedMaterial.GetTextureOffset("_BaseColorMap").y, -0.37f, -0.33f);
        // No shot leaves before the fuse ends, and the cake fires three shots, each with a thump
        // and a star.
        Assert.True(At("hidden Top") >= At("effect stopped FuseEffect"));
        Assert.Equal(3, Count("sound LaunchSound of Cake(Clone) (Thump)"));
        Assert.Equal(3, Count("spawned CakeStar(Clone)"));
        Assert.True((bool)Field(cake.GetComponent<Cake>(), "_isLit"));
        Assert.InRange(All<CakeLaunchLight>().Max(l => l.GetComponent<Light>().intensity), 0, 0.5f);
        // Two seconds later all three launch lights are gone. The first goes about 2 s after the
        // first launch smoke spawned, checked to one decimal.
        Do("wait 2");
        Assert.Equal(3, Count("destroyed LaunchLight"));
        Assert.Equal(2, At("destroyed LaunchLight") - At("spawned LaunchSmoke(Clone)"), 1);
    }

    [Fact]
    public void AShellOnTheGroundLaunchesFromItAndBurstsIntoItsStars()
    {
        SinglePlayer();
        LookDown(0.5f);
        var shell = Spawn("Shells", "Peony Shell", "Shell");
        // On the ground the shell launches with its own ground flame. After the burst the shell is
        // only deactivated, and it is destroyed within ten more seconds.
        Do("key E", "wait 1.6");
        Assert.True(Saw("effect started GroundFlame") && Saw("sound GroundLaunchSound of Shell(Clone) (Thump)"));
        Do("wait 3");
        Assert.True(Saw("shown SubStar1") && Saw("sound BurstSound of Shell(Clone) (Boom)"));
        Assert.False(shell.activeSelf);
        Do("wait 10");
        Assert.False(shell);
        // The Burst is destroyed 3 + 2 = 5 s after the first star's burst sound, checked to one
        // decimal.
        Assert.Equal(3 + 2, At("destroyed Burst") - At("sound BurstSound of SubStar1"), 1);
    }

    [Fact]
    public void AShellsStarsStillBurstAndAreRemovedOnceThePlayerWentToTheMenu()
    {
        SinglePlayer();
        LookDown(0.5f);
        Spawn("Shells", "Peony Shell", "Shell");
        // Going to the menu four seconds in, before the stars burst, does not stop them. They
        // burst afterwards and are destroyed without an exception.
        Do("key E", "wait 4", "key Escape", "ui PauseMenu UI_OnGoToMenuClicked", "wait 3");
        Assert.True(At("shown canvas Menu") < At("sound BurstSound of SubStar1"));
        Assert.True(Saw("destroyed SubStar1") && !Saw("exception"));
    }

    [Fact]
    public void TwoShellsLeavingTheMortarEachGetTheirQuickmatchBack()
    {
        SinglePlayer();
        LookDown(0.5f);
        var mortar = Spawn("Specials", "Mortar", "Mortar");
        Turn(0.45f, 1);
        Spawn("Shells", "Peony Shell", "Shell");
        Turn(0.45f, 1);
        Spawn("Shells", "Peony Shell", "Shell");
        var shells = All<Pellet>().Where(p => p.name == "Shell(Clone)").ToArray();
        // Each shell is set 0.5 units above the mortar for 0.1 s, one after the other, and then
        // both are moved to (5, 0, 5). Both must end with their folded quickmatch active and no
        // Mortar reference, and the mortar empty.
        foreach (var shell in shells)
        {
            shell.transform.position = mortar.transform.position + Vector3.up * 0.5f;
            Do("wait 0.1");
        }
        foreach (var shell in shells) shell.transform.position = new Vector3(5, 0, 5);
        Do("wait 0.1");
        Assert.All(shells, s => Assert.True(((GameObject)Field(s, "quickmatchFolded")).activeSelf && s.Mortar == null));
        Assert.Null(Field(mortar.GetComponent<Mortar>(), "_shellInside"));
        Assert.False(Saw("exception"));
    }

    [Fact]
    public void AFirecrackerPushesANearbyBodyAndIsRemoved()
    {
        SinglePlayer();
        LookDown(0.5f);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Turn(0.2f, 1);
        // The cake is ahead and the firecracker 20 degrees right. E lights the faced firecracker,
        // whose blast must move the cake more than 0.1 and destroy the firecracker.
        var cracker = Spawn("Firecrackers", "Firecracker", "Firecracker");
        var before = cake.transform.position;
        Do("key E", "wait 1.6");
        Assert.True(Saw("effect started Blast") && Saw("light on Flash of Firecracker(Clone)"));
        Assert.True(Vector3.Distance(before, cake.transform.position) > 0.1f);
        Assert.False(cracker);
    }

    [Fact]
    public void AFirecrackerThatGoesOffWhileCarriedIsLetGo()
    {
        SinglePlayer();
        LookDown(0.5f);
        Spawn("Firecrackers", "Firecracker", "Firecracker");
        // The firecracker is lit and then picked up with mouse 0 before it bangs; after the bang
        // _canPickUp reads true again.
        Do("key E", "mouse 0", "wait 1.6");
        Assert.True(Saw("sound BangSound of Firecracker(Clone)"));
        Assert.True((bool)Field(Player.GetComponent<PlayerInteraction>(), "_canPickUp"));
        Assert.False(Saw("exception"));
    }

    [Fact]
    public void AFountainRunsItsStepsAndItsLightingObjectUntilTheFirstEnds()
    {
        SinglePlayer();
        LookDown(0.5f);
        Spawn("Fountains", "Silver Fountain", "Fountain");
        // After lighting, Top hides and the spray sound and particles start. The sparks step
        // begins more than 0.99 s after Top hides, and LightingObject hides at the same logged
        // time the sparks stop.
        Do("key E", "wait 1.6");
        Assert.True(Saw("hidden Top") && Saw("sound FountainSound of Fountain(Clone) (Spray)") && Saw("particles started Spray"));
        Do("wait 4");
        Assert.True(At("particles started Sparks") - At("hidden Top") > 0.99f);
        Assert.True(At("hidden LightingObject") == At("particles stopped Sparks"));
    }

    [Fact]
    public void EachSoundIsShapedByItsOwnFiveRays()
    {
        SinglePlayer();
        var reverb = Player.GetComponentInChildren<AudioReverbFilter>();
        var highPass = Player.GetComponentInChildren<AudioHighPassFilter>();
        var low = new GameObject("Low");
        low.transform.position = new Vector3(0, 0.5f, 5);
        var high = new GameObject("High");
        high.transform.position = new Vector3(0, 100, 0);
        // A sound plays at a point 0.5 up and 5 ahead, then at one 100 up, where the cutoff is 11
        // to 13. Playing the low one again gives the same reverb decay as before and a cutoff of
        // 10, so each call's result depends on its own source. No filter is added to the source
        // object.
        GameManager.gameManager.DSS.PlaySound(low);
        float own = reverb.decayTime;
        GameManager.gameManager.DSS.PlaySound(high);
        Assert.InRange(highPass.cutoffFrequency, 11, 13);
        GameManager.gameManager.DSS.PlaySound(low);
        Assert.Equal(own, reverb.decayTime);
        Assert.Equal(10, highPass.cutoffFrequency);
        Assert.Null(low.GetComponent<AudioHighPassFilter>());
    }

    [Fact]
    public void RoomsNeedANameAndTheRegionStaysWhileInOne()
    {
        // Creating a room with an empty name leaves the player outside any room. With a name, the
        // password is stored in the room's custom property "password".
        Do("wait 0.5", "ui Menu UI_EnableMenu 2", "ui Rooms CreateRoom", "wait 1");
        Assert.False(PhotonNetwork.InRoom);
        Do("type RoomName Party", "type RoomPassword pw", "ui Rooms CreateRoom", "wait 1");
        Assert.Equal("pw", PhotonNetwork.CurrentRoom.CustomProperties["password"]);
        All<Options>().Single().UI_ChangeRegion(5);
        Assert.Equal("You're currently in a room. Leave to change this option.", Find("NetworkInfo").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("eu/*", PhotonNetwork.CloudRegion);
        Assert.True(PhotonNetwork.InRoom);
    }

    [Fact]
    public void OnlyTheMasterKicksOrUsesTheAdminMenuAndAnEmptyChatLineSendsNothing()
    {
        // Joins a peer's room without a password, so the peer is master. Kick, clean map and day
        // clicks are expected to do nothing for a non-master: two players remain, the cake stays,
        // and GameManager's private night flag stays true.
        Do("wait 0.5", "peer room Other", "wait 0.1", "ui Menu UI_EnableMenu 2", "ui Other OnClicked", "wait 1");
        LookDown(0.5f);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Do("key T", "ui Peer1 UI_OnClicked", "ui PlayerMenu UI_OnCleanMap", "ui PlayerMenu UI_OnDayClick", "wait 0.1");
        Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
        Assert.Equal("You're not the admin of the server take a cookie.", Find("AdminText").GetComponent<TMPro.TMP_Text>().text);
        var admin = All<AdminMenu>().Single().adminMenu;
        Assert.False(admin.activeSelf);
        Assert.True(cake);
        Assert.True((bool)Field(GameManager.gameManager, "night"));
        // T closes the player menu and Y opens chat; Return with nothing typed adds no line.
        Do("key T", "key Y", "key Return", "wait 0.1");
        Assert.Equal("", Find("ChatText").GetComponent<TMPro.TMP_Text>().text);
        // When the owner leaves, the local player becomes master, and the admin text and menu
        // switch over.
        Do("peer leave Peer1", "wait 0.1");
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.Equal("Bruh Ur Owner Damn", Find("AdminText").GetComponent<TMPro.TMP_Text>().text);
        Assert.True(admin.activeSelf);
    }

    [Fact]
    public void NothingSpawnsOutOfReachAndAFilterCanMatchNothing()
    {
        SinglePlayer();
        // Without looking down the spawn point is out of reach, so no clone exists and Find
        // returns null.
        Assert.Null(Spawn("Rockets", "Sky Rocket", "Rocket"));
        // A name filter that matches nothing leaves no floaters.
        Do("key Q", "type SearchRockets zzz", "ui SpawnMenu UI_FilterByName 1");
        Assert.Empty(All<Floater>());
    }

    [Fact]
    public void AFireworkConnectedAgainIsRemovedAndAGoneOneIsDroppedWhileTheRestOfItsModuleFires()
    {
        SinglePlayer();
        LookDown(0.5f);
        // The system is ahead, the rocket at +45 and the cake at +90. While connecting, the rocket
        // is right-clicked once and the cake twice. The second click on the cake removes it, so
        // only the rocket stays connected.
        var system = Spawn("Specials", "Firing System", "FiringSystem").GetComponent<FiringSystem>();
        Turn(0.45f, 1);
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        Turn(0.45f, 1);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Turn(0.9f, -1);
        Do("key E", "ui FiringSystemMenu UI_OnConnectButton", "key E");
        Turn(0.45f, 1);
        Do("mouse 1");
        Turn(0.45f, 1);
        Do("mouse 1", "mouse 1");
        Assert.Equal(new[] { rocket }, system.getModules().SelectMany(m => m.connectedFireworks));
        // A third click connects the cake again before Escape ends connecting. The rocket at +45
        // is then lit by hand and is gone after five seconds.
        Do("mouse 1", "key Escape");
        Turn(0.45f, -1);
        Do("key E", "wait 5");
        Assert.False(rocket);
        Turn(0.45f, -1);
        // Firing the system now drops the destroyed rocket and still fires the cake, leaving only
        // the cake in module 0.
        Do("key E", "ui FiringSystemMenu UI_OnFireButton", "wait 0.1");
        Assert.True(Saw("hidden Top"));
        Assert.Equal(new[] { cake }, system.getModuleByIndex(0).connectedFireworks);
    }
}
