/*
 * Drives the game through Host.Execute command strings, then checks what the engine logged, the
 * Photon state, saved PlayerPrefs and the scene's objects. Each test gets a fresh scene and its
 * own prefs file from the GameTest constructor. Tests run one at a time, so state from one cannot
 * reach the next. Most in-world tests first call SinglePlayer and LookDown so spawned objects land
 * within reach. They then use Turn, which rotates 100 degrees per second, to face each object in
 * turn before clicking or pressing keys at it.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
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
        // The loaded label is expected to be gone once about five and a half seconds have passed
        // since start.
        Do("wait 5");
        Assert.True(Saw("label gone: <color=#00FFF0>Mod Successfully Loaded!</color>"));
    }

    [Fact]
    public void SinglePlayerSpawnsThePlayerInAnOfflineRoom()
    {
        SinglePlayer();
        Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
        Assert.NotNull(Player);
        // In single player the menu canvas is only disabled, unlike the tutorial scene, where
        // GameManager.Menu reads null.
        Assert.False(GameManager.gameManager.Menu.GetComponent<Canvas>().enabled);
        Assert.True(Saw("hidden LoadingScreen"));
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void TutorialLoadsSceneOneOfflineAndItsPauseButtonReturns()
    {
        // In the tutorial scene GameManager.Menu is null, so nothing here may touch the menu
        // canvas before returning to scene 0.
        Do("wait 0.5", "ui Menu UI_OnTutorialClicked", "wait 1.5");
        Assert.True(Saw("loading scene 1"));
        Assert.Null(GameManager.gameManager.Menu);
        Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
        Assert.NotNull(Player);
        // Leaving through the pause menu must reload scene 0 and drop the offline room, so neither
        // InRoom nor OfflineMode stays set, and the network loading canvas is hidden again.
        Do("key Escape", "ui PauseMenu UI_OnTutorialMenuClicked", "wait 1");
        Assert.True(Saw("loading scene 0"));
        Assert.True(GameManager.gameManager.Menu.GetComponent<Canvas>().enabled);
        Assert.False(PhotonNetwork.InRoom || PhotonNetwork.OfflineMode);
        Assert.False(Find("NetworkLoading").GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void NicknameIsSavedUsedAndRestored()
    {
        // Before anything is typed, the nickname comes from the built-in default string.
        Do("wait 0.5");
        Assert.Equal("IM A MODDER AND EAT FISH EVERY DAY", PhotonNetwork.NickName);
        Do("type Nickname Alice", "ui Menu UI_ChangeNickname");
        Assert.Equal("Alice", PlayerPrefs.GetString("Nickname"));
        SinglePlayer();
        Assert.True(Saw("text NameTag of Player(Clone): Alice"));
        // Host.Start restarts scene 0 while PlayerPrefs.FilePath still points at this test's file.
        // This checks that the saved nickname is read back into both the input field and Photon.
        Host.Start();
        Do("wait 0.5");
        Assert.Equal("Alice", Find("Nickname").GetComponent<TMPro.TMP_InputField>().text);
        Assert.Equal("Alice", PhotonNetwork.NickName);
    }

    [Fact]
    public void AnotherPlayersRoomIsListedAndJoinedWithItsPassword()
    {
        // "peer room" makes a room owned by another client with password pw. The rooms page
        // (UI_EnableMenu 2, as CreateRoom uses) then lists it as a clickable named after the room.
        Do("wait 0.5", "peer room Other pw", "wait 0.1", "ui Menu UI_EnableMenu 2");
        // A wrong password must show PasswordIncorrect and leave the player outside any room.
        Do("type RoomPassword nope", "ui Other OnClicked", "wait 0.5");
        Assert.True(Saw("shown PasswordIncorrect"));
        Assert.False(PhotonNetwork.InRoom);
        Do("type RoomPassword pw", "ui Other OnClicked", "wait 1");
        Assert.Equal("Other", PhotonNetwork.CurrentRoom.Name);
        // Joining someone else's room leaves the master role with its owner.
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.NotNull(Player);
    }

    [Fact]
    public void PlayerListShowsPlayersKicksAndRemovesLeavers()
    {
        // Creating a room with an empty password is allowed.
        CreateRoom("Party", "");
        Do("peer join Bob", "peer join Carl", "wait 0.1", "key T");
        Assert.True(GameManager.gameManager.PlayerMenu.enabled);
        Assert.NotNull(Host.Clickable("Bob"));
        // As master, clicking a player's entry kicks them. After the other peer leaves, only the
        // local player remains and the listing shrinks to a single entry.
        Do("ui Bob UI_OnClicked", "wait 0.1", "peer leave Carl", "wait 0.1");
        Assert.Equal(new[] { PhotonNetwork.NickName }, PhotonNetwork.CurrentRoom.Players.Values.Select(p => p.NickName));
        Assert.Single(All<PlayerListingSingle>());
    }

    [Fact]
    public void ChatSendsEscapedMessagesAnnouncesPlayersAndFades()
    {
        CreateRoom("Party", "");
        // Opening chat with Y is expected to disable movement until Return sends the line.
        Do("peer join Bob", "wait 0.1", "key Y");
        Assert.False(Player.GetComponent<PlayerMovement>().enabled);
        Do("type ChatInput <b>hi</b>", "key Return", "peer leave Bob", "wait 0.1");
        Assert.True(Player.GetComponent<PlayerMovement>().enabled);
        // Join and leave notices come from "server" in color. The typed <b>hi</b> comes back with
        // a zero-width space (U+200B) after each '<', so its tags show as text instead of bold.
        Assert.Equal("server:<color=green>Bob joined the game</color>\n" + PhotonNetwork.NickName + ":<\u200Bb>hi<\u200B/b>\n"
            + "server:<color=red>Bob left the game</color>\n", Find("ChatText").GetComponent<TMPro.TMP_Text>().text);
        // After 20 quiet seconds the chat group has faded to alpha 0.
        Do("wait 20");
        Assert.Equal(0, Find("Chat").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AdminMenuShowsOwnershipSwitchesDayAndNightAndCleansTheMap()
    {
        SinglePlayer();
        // In single player the local player owns the offline room and gets the owner text.
        Assert.Equal("Bruh Ur Owner Damn", Find("AdminText").GetComponent<TMPro.TMP_Text>().text);
        LookDown(0.5f);
        // Spawn opens the menu with Q, picks the category and item, closes with Q and finds the
        // clone by name. LookDown beforehand puts the spawn point within reach.
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Do("key T", "ui PlayerMenu UI_OnDayClick");
        // The sky is read by reflection from GameManager's private field. The first day click sets
        // exposure 16 and the day HDRI; the second switches back to exposure 11.
        var sky = (HDRISky)Field(GameManager.gameManager, "sky");
        Assert.Equal(16f, sky.exposure.value);
        Assert.Equal("DaySky", sky.hdriSky.value.name);
        Do("ui PlayerMenu UI_OnDayClick");
        Assert.Equal(11f, sky.exposure.value);
        Do("ui PlayerMenu UI_OnCleanMap", "wait 0.1");
        // A destroyed UnityEngine.Object converts to false, so this shows that cleaning the map
        // removed the spawned cake.
        Assert.False(cake);
    }

    [Fact]
    public void OptionsAreAppliedSavedAndReachThePlayersLook()
    {
        // Sets every option through its UI control, including a volume slider of 0.5 and region
        // index 11.
        Do("wait 0.5", "ui Menu UI_EnableMenu 1", "ui Volume value 0.5", "ui Sensitivity value 250", "ui Quality value 2",
            "ui Resolution value 4", "ui ChatSize value 1.5", "ui Region value 11", "wait 0.1");
        // The expected -6.02 equals 20·log10(0.5), the 0.5 volume in decibels. Resolution index 4
        // is expected to give 1280x720.
        Assert.True(Saw("mixer Volume = -6.02") && Saw("quality level 2") && Saw("resolution 1280x720"));
        Assert.Equal(1.5f, Find("Chat").transform.localScale.x);
        Assert.Equal("us/*", PhotonNetwork.CloudRegion);
        // After a restart with the same prefs file, the controls show the saved values. The saved
        // sensitivity also reaches the LookWithMouse of the spawned player.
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
        // The Rockets page holds 12 floaters before any filter is applied.
        Do("key Q", "ui Rockets UI_OnClick");
        Assert.True(GameManager.gameManager.SpawnMenuHandler.MainCanvas.enabled);
        Assert.Equal(12, ((System.Collections.IList)Field(GameManager.gameManager.SpawnMenuHandler, "instantiatedFloaters")).Count);
        // The name filter "sky" leaves only the Sky Rocket; class filter 0 keeps only F1 floaters.
        Do("type SearchRockets sky", "ui SpawnMenu UI_FilterByName 1");
        Assert.Equal(new[] { "Sky Rocket" }, All<Floater>().Select(f => f.Label));
        Do("ui SpawnMenu UI_FilterByClass 0");
        Assert.DoesNotContain(All<Floater>(), f => f.FireworkClass != FireworkClass.F1);
        // After hover and unhover, with time to animate, the category button is back at unit
        // scale.
        Do("ui Rockets UI_OnHover", "wait 0.5", "ui Rockets UI_OnUnhover", "wait 0.5");
        Assert.Equal(Vector3.one, Find("Rockets").transform.localScale);
        Do("ui SpawnMenu UI_FilterByClass 1", "ui \"Sky Rocket\" UI_OnClick", "key Q");
        var rocket = Find("Rocket(Clone)");
        // Looking down for half a second puts the rocket on the ground, about 1.2 to 1.5 units
        // ahead along z.
        Assert.InRange(rocket.transform.position.y, -0.01f, 0.01f);
        Assert.InRange(rocket.transform.position.z, 1.2f, 1.5f);
    }

    [Fact]
    public void LightingARocketLaunchesItAndItBurstsAboveTheGround()
    {
        SinglePlayer();
        LookDown(0.5f);
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        // E lights whatever the player faces. Two seconds cover the fuse hiss and the launch
        // whoosh, and 2.5 more the burst.
        Do("key E", "wait 2");
        Assert.True(Saw("shown FuseSpark") && Saw("sound FuseSound of Rocket(Clone) (Hiss)"));
        Assert.True(Saw("sound LaunchSound of Rocket(Clone) (Whoosh)"));
        Do("wait 2.5");
        Assert.True(Saw("effect started Burst") && Saw("light on Flash of Rocket(Clone)"));
        Assert.True(Saw("sound BurstSound of Rocket(Clone) (Bang)"));
        // The rocket is destroyed at its burst while the Burst effect stays, more than 10 units
        // up.
        Assert.False(rocket);
        Assert.True(Find("Burst").transform.position.y > 10);
    }

    [Fact]
    public void MortarLaunchesALitShellAndTheCrackersInside()
    {
        SinglePlayer();
        LookDown(0.5f);
        // Turns of 45 degrees lay things out: mortar straight ahead, shell at +45, firecracker at
        // +90. The player picks up the firecracker, turns back 90 degrees and lets it go at the
        // mortar. Then they fetch the shell at +45 and drop it there too. Mouse 0 picks up and,
        // pressed again, lets go.
        var mortar = Spawn("Specials", "Mortar", "Mortar");
        Turn(0.45f, 1);
        var shell = Spawn("Shells", "Peony Shell", "Shell");
        Turn(0.45f, 1);
        var cracker = Spawn("Firecrackers", "Firecracker", "Firecracker");
        Do("wait 3", "mouse 0");
        Turn(0.9f, -1);
        Do("wait 1", "mouse 0");
        Turn(0.45f, 1);
        Do("mouse 0");
        Turn(0.45f, -1);
        Do("wait 1", "mouse 0", "wait 1");
        // The mortar keeps the shell in its private _shellInside until it fires. After launch the
        // field is null and both the shell and the cracker are rising.
        Assert.Same(shell.GetComponent<Pellet>(), Field(mortar.GetComponent<Mortar>(), "_shellInside"));
        Do("key E", "wait 1.6");
        Assert.True(Saw("particles started LaunchSmoke of Mortar(Clone)"));
        Assert.True(shell.transform.position.y > 3 && cracker.GetComponent<Rigidbody>().velocity.y > 0);
        Assert.Null(Field(mortar.GetComponent<Mortar>(), "_shellInside"));
        Do("wait 3");
        // The shell and the firecracker carried up with it both go off within three more seconds.
        Assert.True(Saw("sound BurstSound of Shell(Clone) (Boom)") && Saw("sound BangSound of Firecracker(Clone) (Bang)"));
    }

    [Fact]
    public void RocketTubeSeatsTheRocketHeldThroughTheActionMenu()
    {
        SinglePlayer();
        LookDown(0.5f);
        // The tube is ahead and the rocket at +45. Tab opens the action menu on the faced rocket,
        // and its insert function marks the rocket as held.
        var tube = Spawn("Specials", "Rocket Tube", "RocketTube");
        Turn(0.45f, 1);
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        Do("key Tab", "ui ActionMenu UI_InsertFunction", "key Tab");
        Assert.True(GameManager.gameManager.IsHoldingFireworkIcon.gameObject.activeSelf);
        Turn(0.45f, -1);
        Do("mouse 1");
        // Right-clicking the tube seats the rocket 0.1 units above the tube's origin, equal to
        // three decimals, and clears the held icon.
        Assert.Equal(0, Vector3.Distance(tube.transform.position + new Vector3(0, 0.1f, 0), rocket.transform.position), 3);
        Assert.False(GameManager.gameManager.IsHoldingFireworkIcon.gameObject.activeSelf);
    }

    [Fact]
    public void FiringSystemConnectsFireworksToModulesAndFiresThemAfterTheirDelay()
    {
        SinglePlayer();
        LookDown(0.5f);
        // The first firing system spawned shows ID 001. The cake goes at +45. Back at the system,
        // the menu selects module index 1 with a one-second delay and starts connecting.
        var system = Spawn("Specials", "Firing System", "FiringSystem").GetComponent<FiringSystem>();
        Assert.Equal("001", Find("IDText").GetComponent<TMPro.TMP_Text>().text);
        Turn(0.45f, 1);
        var cake = Spawn("Cakes", "Party Cake", "Cake");
        Turn(0.45f, -1);
        Do("key E", "ui FiringSystemMenu NextModule", "ui FiringSystemMenu UI_OnModuleDelayUpdate 1", "ui FiringSystemMenu UI_OnConnectButton", "key E");
        // Connecting closes the firing-system menu and shows the connecting message until a
        // firework is right-clicked.
        Assert.False(GameManager.gameManager.FiringSystem.enabled);
        Assert.True(GameManager.gameManager.ConnectingFireworksMessage.activeSelf);
        Turn(0.45f, 1);
        Do("mouse 1");
        Assert.Equal(new[] { cake }, system.getModuleByIndex(1).connectedFireworks);
        Turn(0.45f, -1);
        Do("key E", "ui FiringSystemMenu UI_OnShowConnectedFireworks", "ui FiringSystemMenu UI_OnFireButton", "wait 0.9");
        // In the C# literal the \\n is a backslash followed by n, not a newline. Module index 1 is
        // shown as "Module: 2". With its one-second delay, the cake's Top is not yet hidden at 0.9
        // s but is by 1.2 s.
        Assert.Equal(2, Count("text Info of ConnectedFireworkSprite(Clone): Module: 2\\nDelay: 1"));
        Assert.False(Saw("hidden Top"));
        Do("wait 0.3");
        Assert.True(Saw("hidden Top") && Saw("spawned CakeStar(Clone)"));
    }

    [Fact]
    public void FiringSystemControllerFiresEachSystemAfterItsSlotDelay()
    {
        SinglePlayer();
        LookDown(0.5f);
        // The controller is ahead, the system at +45, and the cake at +90, added straight to
        // module 0 in code. Turning back 90 degrees faces the controller again.
        Spawn("Specials", "Firing System Controller", "FiringSystemController");
        Turn(0.45f, 1);
        var system = Spawn("Specials", "Firing System", "FiringSystem").GetComponent<FiringSystem>();
        Turn(0.45f, 1);
        system.getModuleByIndex(0).AddFirework(Spawn("Cakes", "Party Cake", "Cake"));
        Turn(0.9f, -1);
        // Slot 0 is set to system 1 with a one-second delay. The next slot shows an empty ID and
        // going back shows 1 again, so each slot keeps its own value.
        Do("key E", "ui FiringSystemControllerMenu UI_OnFiringSystemUpdate 1", "ui FiringSystemControllerMenu UI_OnModuleDelayUpdate 1",
            "ui FiringSystemControllerMenu NextModule");
        Assert.Equal("", Find("FiringSystemID").GetComponent<TMPro.TMP_InputField>().text);
        Do("ui FiringSystemControllerMenu BackModule");
        Assert.Equal("1", Find("FiringSystemID").GetComponent<TMPro.TMP_InputField>().text);
        // The cake fires between 0.9 and 1.2 seconds, matching the slot delay.
        Do("ui FiringSystemControllerMenu UI_OnFireButton", "wait 0.9");
        Assert.False(Saw("hidden Top"));
        Do("wait 0.3");
        Assert.True(Saw("hidden Top"));
        Assert.False(Saw("exception"));
    }

    [Fact]
    public void PlayerWalksSprintsJumpsFliesLooksAndHearsTheFloor()
    {
        SinglePlayer();
        // One second of forward input is expected to cover 6 to 8 units on grass. Half a second of
        // sprint then adds about 5 to 7 more onto tile, and the footstep clip changes.
        Do("axis Vertical 1", "wait 1");
        Assert.InRange(Player.transform.position.z, 6, 8);
        Assert.True(Saw("sound Footsteps of Player(Clone) (GrassStep)"));
        Do("hold LeftShift", "wait 0.5", "axis Vertical 0", "release LeftShift");
        Assert.InRange(Player.transform.position.z, 12, 14);
        Assert.True(Saw("sound Footsteps of Player(Clone) (TileStep)"));
        // A jump is above 1.5 after 0.2 s and back at the rest height of 1.01 after 1.5 s more.
        Do("key Space", "wait 0.2");
        Assert.True(Player.transform.position.y > 1.5f);
        Do("wait 1.5");
        Assert.Equal(1.01f, Player.transform.position.y, 2);
        // Turning for 0.5 s gives 50 degrees, so mouse speed 1 turns 100 degrees per second.
        Turn(0.5f, 1);
        Assert.Equal(50, Player.transform.eulerAngles.y, 0);
        // After V, looking up and moving forward lifts the player above 3 units.
        Do("key V", "axis \"Mouse Y\" 1", "wait 0.5", "axis \"Mouse Y\" 0", "axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.5");
        Assert.True(Player.transform.position.y > 3);
        // F turns on the flashlight. Holding X narrows the field of view to 10, and releasing it
        // restores 60.
        Do("key F", "hold X", "wait 0.3");
        Assert.True(Saw("light on Flashlight of Player(Clone)"));
        Assert.Equal(10, Player.GetComponentInChildren<Camera>().fieldOfView);
        Do("release X", "wait 0.3");
        Assert.Equal(60, Player.GetComponentInChildren<Camera>().fieldOfView);
    }

    [Fact]
    public void HandlingPicksUpCarriesRotatesDropsFreezesEmptiesAndClears()
    {
        SinglePlayer();
        LookDown(0.3f);
        var pack = Spawn("Firecrackers", "Firecracker Pack", "FirecrackerPack");
        var body = pack.GetComponent<Rigidbody>();
        // Tab makes the faced pack kinematic and a second Tab undoes it. K and C are then expected
        // to leave every firecracker unparented, without a FixedJoint, and with no visual effect
        // running.
        Do("key Tab");
        Assert.True(body.isKinematic);
        Do("key Tab", "key K", "key C");
        Assert.False(body.isKinematic);
        Assert.All(All<Firecracker>(), c => Assert.True(c.transform.parent == null && c.GetComponent<FixedJoint>() == null));
        Assert.DoesNotContain(All<UnityEngine.VFX.VisualEffect>(), v => v.isActiveAndEnabled);
        // Holding the pack with mouse 0 freezes its rotation and lifts it above 0.4. Tab while
        // holding makes it kinematic and clears the constraints.
        Do("mouse 0", "wait 0.5");
        Assert.Equal(RigidbodyConstraints.FreezeRotation, body.constraints);
        Assert.True(pack.transform.position.y > 0.4f);
        Do("key Tab");
        Assert.True(body.isKinematic && body.constraints == RigidbodyConstraints.None);
        // Scrolling pushes the hold distance past 2. Holding R with Mouse X turns the pack while
        // LookWithMouse is disabled. Letting go restores looking and leaves the pack unconstrained
        // on the ground.
        Do("key Tab", "mouse 0", "axis \"Mouse ScrollWheel\" 1", "wait 0.1", "axis \"Mouse ScrollWheel\" 0", "hold R", "axis \"Mouse X\" 1", "wait 0.2");
        Assert.False(Player.GetComponentInChildren<LookWithMouse>().enabled);
        Do("axis \"Mouse X\" 0", "release R", "mouse 0", "wait 1");
        Assert.True(Player.GetComponentInChildren<LookWithMouse>().enabled);
        Assert.True((float)Field(Player.GetComponent<PlayerInteraction>(), "curDistance") > 2);
        Assert.NotEqual(0, pack.transform.eulerAngles.y);
        Assert.Equal(RigidbodyConstraints.None, body.constraints);
        Assert.InRange(pack.transform.position.y, 0, 0.11f);
        Assert.False(Saw("exception"));
    }

    [Fact]
    public void ALighterAndABurningFountainLightWhatTheyTouch()
    {
        SinglePlayer();
        LookDown(0.5f);
        // The rocket is ahead and the lighter at +45, picked up with mouse 0. Turning back brings
        // the lighter to the rocket, which is ignited within half a second.
        var rocket = Spawn("Rockets", "Sky Rocket", "Rocket");
        Turn(0.45f, 1);
        Spawn("Specials", "Lighter", "Lighter");
        Do("mouse 0");
        Turn(0.45f, -1);
        Do("wait 0.5");
        Assert.True((bool)Field(rocket.GetComponent<Rocket>(), "_isIgnited"));
        Turn(0.9f, 1);
        var fountain = Spawn("Fountains", "Silver Fountain", "Fountain");
        // The fountain at +90 is lit directly through CheckFirework. A firecracker spawned 20
        // degrees further on is expected to catch within 0.1 s.
        GameManager.gameManager.CheckFirework.LightFirework(fountain.transform);
        Do("wait 1.6");
        Assert.True(Saw("shown LightingObject"));
        Turn(0.2f, 1);
        var cracker = Spawn("Firecrackers", "Firecracker", "Firecracker");
        Do("wait 0.1");
        Assert.True((bool)Field(cracker.GetComponent<Firecracker>(), "_isIgnited"));
        Assert.False(Saw("exception"));
    }

    [Fact]
    public void PauseMenuReturnsToTheGameGoesToTheMenuAndQuits()
    {
        SinglePlayer();
        // The look component is kept so its state can be read while paused.
        var look = Player.GetComponentInChildren<LookWithMouse>();
        Do("key Escape");
        Assert.True(GameManager.gameManager.PauseMenu.enabled);
        Assert.False(look.enabled);
        Do("ui PauseMenu UI_OnBackToGameClicked");
        Assert.False(GameManager.gameManager.PauseMenu.enabled);
        // Back to game relocks and hides the cursor, and turning works again: 0.3 s gives 30
        // degrees.
        Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);
        Turn(0.3f, 1);
        Assert.Equal(30, Player.transform.eulerAngles.y, 0);
        Do("key Escape");
        Assert.True(GameManager.gameManager.PauseMenu.enabled && Cursor.visible);
        Do("ui PauseMenu UI_OnGoToMenuClicked");
        Assert.True(GameManager.gameManager.Menu.GetComponent<Canvas>().enabled && Cursor.visible);
        Assert.False(PhotonNetwork.InRoom);
        // From the menu a new single-player game can still be paused and quit; quitting sets
        // Engine.QuitRequested.
        Do("wait 1", "ui Menu UI_OnSingleplayerClicked", "wait 1.5", "key Escape");
        Assert.True(GameManager.gameManager.PauseMenu.enabled && Cursor.visible);
        Do("ui PauseMenu UI_OnQuitButtonClicked");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AnExplosionShapesTheReverbAndHighPassOfTheSound()
    {
        SinglePlayer();
        LookDown(0.5f);
        Spawn("Firecrackers", "Firecracker", "Firecracker");
        // The bang sets the player's reverb decay between 10 and 20 and its HF ratio to 0.1.
        Do("key E", "wait 1.6");
        Assert.True(Saw("sound BangSound of Firecracker(Clone) (Bang)"));
        var reverb = Player.GetComponentInChildren<AudioReverbFilter>();
        Assert.InRange(reverb.decayTime, 10, 20);
        Assert.Equal(0.1f, reverb.decayHFRatio);
    }

    [Fact]
    public void TickMoverSpinsAndShowsTheFrameIdOnEachNetTick()
    {
        // After one second the tick text reads 16 and the mover has turned 14.4 degrees about z,
        // to one decimal.
        Do("wait 1");
        Assert.Equal("16", Find("TickText").GetComponent<TextMesh>().text);
        Assert.Equal(14.4f, Find("TickMover").transform.eulerAngles.z, 1);
    }
}
