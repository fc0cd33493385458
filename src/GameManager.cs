/*
 * Connects scene-wide services for a networked fireworks scene: Awake publishes the instance
 * through the static gameManager field, Photon callbacks set a default nickname and spawn the
 * networked player on joining a room, and other scripts read UI, audio and menu references through
 * its read-only properties. Firing systems are kept in a list that callers fill, search by ID and
 * clear. Day and night switching goes through an RPC that every client applies only when the
 * master client sent it. Each frame, Update runs a startup label timer and toggles cursor lock for
 * four keys.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections;
using System;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class GameManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set in Awake, so the last instance to wake wins; DynamicSoundSystem and LighterIgnite reach
    /// the game state through it.
    /// </summary>
    public static GameManager gameManager;

    private GameObject localPlayer;
    public GameObject LocalPlayer { get { return localPlayer; } set { localPlayer = value; } }

    [SerializeField] public CheckFirework checkFirework;

    public CheckFirework CheckFirework { get { return checkFirework; } }

    [SerializeField] SpawnMenuHandler spawnMenuHandler;

    public SpawnMenuHandler SpawnMenuHandler { get { return spawnMenuHandler; } }

    [SerializeField] AudioMixer audioMixer;

    public AudioMixer AudioMixer { get { return audioMixer; } }

    [SerializeField] GameObject menu;

    public GameObject Menu { get { return menu; } }

    [SerializeField] Canvas pauseMenu;

    public Canvas PauseMenu { get { return pauseMenu; } }

    [SerializeField] Canvas actionMenu;

    public Canvas ActionMenu { get { return actionMenu; } }

    [SerializeField] Canvas playerMenu;

    public Canvas PlayerMenu { get { return playerMenu; } }

    [SerializeField] Image isHoldingFireworkIcon;

    public Image IsHoldingFireworkIcon { get { return isHoldingFireworkIcon; } }

    [SerializeField] DynamicSoundSystem dss;

    public DynamicSoundSystem DSS { get { return dss; } }

    [SerializeField] RoomListing roomListing;

    public RoomListing RoomListing { get { return roomListing; } }

    [SerializeField] Canvas firingSystem;

    public Canvas FiringSystem { get { return firingSystem; } }

    [SerializeField] GameObject connectingFireworksMessage;

    public GameObject ConnectingFireworksMessage { get { return connectingFireworksMessage; } }

    [SerializeField] int firingSystemsInWorld;

    public int FiringSystemsInWorld { get { return firingSystemsInWorld; } set { firingSystemsInWorld = value; } }

    [SerializeField] Canvas firingSystemController;

    public Canvas FiringSystemController { get { return firingSystemController; } }
    public override void OnConnectedToMaster()
    {
        // Only an empty nickname is replaced, so a name already set, for example by SetRoomInfo,
        // is kept.
        if (PhotonNetwork.NickName == "")
        {
            PhotonNetwork.NickName = "IM A MODDER AND EAT FISH EVERY DAY";
        }
    }

    public override void OnJoinedRoom()
    {
        // Photon loads the "Player" resource and creates it for every client in the room, at two
        // units above the origin.
        PhotonNetwork.Instantiate("Player", new Vector3(0f, 2, 0f), Quaternion.identity);

        // Update keeps overwriting this while isTimerRunning is true, so it only sticks after
        // the timer has cleared that flag.
        showText = false;
    }

    [SerializeField] List<FiringSystem> firingSystems = new List<FiringSystem>();

    public FiringSystem FindFiringSystemByID(int id)
    {
        // Linear scan that returns the first match, so with duplicate IDs only the earliest added
        // system is found; it returns null when none match.
        foreach (var fs in firingSystems)
        {
            if(fs.FiringSystemID == id)
            {
                return fs;
            }
        }

        return null;
    }
    public void AddFiringSystem(FiringSystem fs)
    {
        firingSystems.Add(fs);
    }

    public void ClearFiringSystems()
    {
        firingSystems.Clear();
    }
    [SerializeField] private Volume volume;
    private HDRISky sky;
    [SerializeField] private Light sun;
    [SerializeField] private float sunOffVal;
    [SerializeField] private float sunOnVal;
    [SerializeField] private Cubemap nightSkybox;
    [SerializeField] private Cubemap daySkybox;
    [SerializeField] private bool night = true;


    public void ChangeDayNight()
    {
        // Sends the opposite of this client's night flag to all clients, the sender included, so
        // one call toggles the scene on every machine that accepts it.
        photonView.RPC("ChangeDayNightRPC", RpcTarget.All, !night);
    }
    [PunRPC]
    void ChangeDayNightRPC(bool n, PhotonMessageInfo info)
    {
        // Calls from any sender other than the master client are dropped on every receiver, so
        // only the master can change the sky.
        if (!info.Sender.IsMasterClient)
        {
            return;
        }

        if (n)
        {
            night = true;
            // Night uses exposure 11 and the sunOffVal intensity; day uses 16 and sunOnVal.
            sky.exposure.value = 11f;
            sun.intensity = sunOffVal;
            sky.hdriSky.value = nightSkybox;
        }
        else if (!n)
        {
            night = false;
            sky.exposure.value = 16f;
            sun.intensity = sunOnVal;
            sky.hdriSky.value = daySkybox;
        }
    }

    void Awake()
    {
        gameManager = this;
    }
    //Here we show any action we wish to happen before the first frame is updated
    void Start()
    {
        // Caches the HDRI sky override from the volume profile; the day/night RPC writes to this
        // cached reference.
        volume.profile.TryGet(out sky);

        // Resets the count at startup, overriding any value set in the inspector.
        firingSystemsInWorld = 0;
    }

    public void SetObject()
    {
        // Reads the object Photon stores as the local player's tag object; Spawn and
        // DynamicSoundSystem need this set before they use LocalPlayer.
        LocalPlayer = (GameObject)PhotonNetwork.LocalPlayer.TagObject;
    }



    /// <summary>
    /// Only waits when run through StartCoroutine; after ten seconds it removes the object over the
    /// network.
    /// </summary>
    public IEnumerator DestroyAfterTime(GameObject go)
    {
        yield return new WaitForSeconds(10);
        PhotonNetwork.Destroy(go);
    }
    public void Spawn(Floater floater)
    {
        Transform cam = localPlayer.GetComponent<PlayerMovement>().Camera;

        // Nothing spawns unless the camera ray hits something within eight units.
        if (Physics.Raycast(cam.position, cam.forward, out RaycastHit hit, 8))
        {
            Bounds prepBounds = floater.Prefab.GetComponent<Spawnable>().ObjMesh.sharedMesh.bounds;

            // Gives the bottom-centre of the mesh bounds; with centre (0,0,0) and a y extent of
            // 0.5, mod is (0,-0.5,0), so pos is half a unit above the hit point and the mesh rests
            // on the surface.
            Vector3 mod = prepBounds.center + new Vector3(0, -prepBounds.extents.y, 0);

            Vector3 pos = hit.point - mod;

            // The resource path is the firework type plus "s/" and the prefab name, so a type
            // "Rocket" loads from "Rockets/".
            PhotonNetwork.Instantiate(floater.FireworkType + "s/" + floater.Prefab.name, pos, Quaternion.identity);
        }
    }

    [SerializeField]
    private Player player;

    private bool showText = true; // dont change it
    private bool isTimerRunning = true; // same / this is the var which is used to determine visibility
    private float currentTime; // do not change this
    private float executedTime; // same -
    private float timeToWait = 5f; 
    private bool ESC;
    private bool T;
    private bool Q;
    private bool TAB;

    public void Update()
    {
        currentTime = Time.time; // *current time
        if (isTimerRunning)
        {
            // showText follows the flag from the previous frame, so it turns false one frame after
            // the timer clears the flag.
            showText = true; // *hey if the condition is true - 1) show the text; 2) execute a timer < ^
        }
        else
        {
            showText = false; //else hide the text
        }
        // With executedTime still zero, this fires once Time.time passes five seconds; at 5.1, 5.1
        // minus 0 is above 5, so the flag clears.
        if (executedTime == 0f && currentTime - executedTime > timeToWait)
        {
            executedTime = 0f; // > this a timer that executed which puts the excute time to a 0 
            isTimerRunning = false;
        }


        // Each key flips its own flag; turning a flag off locks and hides the cursor and returns,
        // skipping the remaining key checks that frame, while turning it on frees and shows the
        // cursor.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ESC = !ESC;
            if (!ESC)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                return;
            }
            else if (ESC)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            T = !T;
            if (!T)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                return;
            }
            else if (T)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Q = !Q;
            if (!Q)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                return;
            }
            else if (Q)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            TAB = !TAB;
            if (!TAB)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                return;
            }
            else if (TAB)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }

    /// <summary>
    /// Clears the Escape flag, so the next Escape opens the pause menu with the cursor shown.
    /// </summary>
    public void CloseEscapeMenu()
    {
        ESC = false;
    }

    private void OnMouseDown() // method for mouse click event
    {
        // Stores the click time, which replaces the zero value the timer check in Update compares
        // against.
        executedTime = Time.time;
    }

    public void OnGUI()
    {

        if (showText) // if the above condition is true - show some text
        {
            GUI.Label(new Rect(2,2,0,0),"<color=#00FFF0>Mod Successfully Loaded!</color>");
        }
    }
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {

    }
    public void SetRoomInfo(Player _player)
    {
        // Keeps the chosen player and makes its nickname the local Photon nickname.
        player = _player;

        PhotonNetwork.NickName = player.NickName;
    }
}
