/*
 * Loads saved settings from PlayerPrefs at start and applies them, then keeps each control and its
 * PlayerPrefs key in step as the user changes it. Changing region goes through Photon. While a
 * connection is open, the chosen index is parked in _regionToConnect and the client disconnects.
 * OnDisconnected then calls UI_ChangeRegion again, which now connects to the new region. Dropdown
 * indexes are fixed orders: the region switches here and the resolution tables in Start and
 * UI_SetResolution must keep the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;
using Photon.Realtime;

public class Options : MonoBehaviourPunCallbacks
{
    [SerializeField] private TMP_Dropdown regionSelect;
    [SerializeField] private TextMeshProUGUI networkInfo;
    [SerializeField] private GameObject chat;
    [SerializeField] private TMP_Dropdown qualityD;
    [SerializeField] private TMP_Dropdown resolutionD;
    [SerializeField] private Slider sensitivity;
    [SerializeField] private Slider volume;
    [SerializeField] private Slider chatS;
    /// <summary>
    /// A value of -1 means no region change is waiting; any other value is a dropdown index waiting
    /// for the disconnect to finish.
    /// </summary>
    private int _regionToConnect = -1;

    public void Start()
    {
        float vol;
        float sens;
        // These defaults are overwritten straight away by the PlayerPrefs reads below, which
        // return 0 for a key that was never saved.
        float x = 1920;
        float y = 1080;
        vol = PlayerPrefs.GetFloat("Volume");
        sens = PlayerPrefs.GetFloat("Sensitivity");
        x = PlayerPrefs.GetFloat("ResolutionX");
        y = PlayerPrefs.GetFloat("ResolutionY");
        int quality = PlayerPrefs.GetInt("Quality");
        string nick;
        int region = PlayerPrefs.GetInt("NetworkRegion");
        nick = PlayerPrefs.GetString("Nickname");
        float chatSize = PlayerPrefs.GetFloat("ChatSize");

        GameManager gameManager = GameManager.gameManager;
        // Converts a linear value to decibels: 1 gives 0 dB, 0.5 gives about -6 dB, and 0.1 gives
        // -20 dB.
        gameManager.AudioMixer.SetFloat("Volume", Mathf.Log10(vol) * 20);
        gameManager.Menu.GetComponent<Menu>().MouseSensitivity = sens;

        // A stored width below 800, including 0 when nothing was ever saved, is treated as a first
        // run. Every setting is reset to its default and written back, for example 1920x1080,
        // quality 0, region 3 and sensitivity 100.
        if (x < 800)
        {
            x = 1920;
            y = 1080;
            vol = 1;
            sens = 100;
            quality = 0;
            nick = "";
            region = 3;
            chatSize = 1;
            PlayerPrefs.SetFloat("Volume", 1);
            PlayerPrefs.SetFloat("Sensitivity", 100);
            PlayerPrefs.SetFloat("ResolutionX", 1920);
            PlayerPrefs.SetFloat("ResolutionY", 1080);
            PlayerPrefs.SetInt("Quality", 0);
            PlayerPrefs.SetInt("NetworkRegion", 3);
            PlayerPrefs.SetString("Nickname", "");
            PlayerPrefs.SetFloat("ChatSize", 1);
        }
        // The third argument, true, requests fullscreen.
        Screen.SetResolution((int)x, (int)y, true);
        QualitySettings.SetQualityLevel(quality);
        PhotonNetwork.NickName = nick;
        // Connecting goes through UI_ChangeRegion, which also saves the region and updates the
        // dropdown and the status text.
        UI_ChangeRegion(region);
        sensitivity.value = sens;
        volume.value = vol;
        chatS.value = chatSize;
        qualityD.value = quality;

        // Maps the stored width back to a dropdown index using the same table as UI_SetResolution.
        // A width that is not listed leaves the dropdown unchanged.
        if (x == 3840)
        {
            resolutionD.value = 0;
        } 
        else if (x == 2560)
        {
            resolutionD.value = 1;
        }
        else if(x == 1920)
        {
            resolutionD.value = 2;
        }
        else if( x == 1366)
        {
            resolutionD.value = 3;
        } 
        else if (x == 1280)
        {
            resolutionD.value = 4;
        }
    }

    public void SetChatSize(float sliderValue) 
    {
        // Scales the chat object evenly in all three axes, so a value of 1.5 makes it 50% larger.
        chat.transform.localScale = new Vector3(sliderValue, sliderValue, sliderValue);
        PlayerPrefs.SetFloat("ChatSize", sliderValue);
    }

    public void SetVolumeLevel(float sliderValue) //Changes the volume on a slider change
    {
        GameManager.gameManager.AudioMixer.SetFloat("Volume", Mathf.Log10(sliderValue) * 20);
        PlayerPrefs.SetFloat("Volume", sliderValue);
    }

    public void SetSensitivityLevel(float sliderValue) //Changes the mouse sensitivity on a slider change
    {
        GameManager gameManager = GameManager.gameManager;
        gameManager.Menu.GetComponent<Menu>().MouseSensitivity = sliderValue;
        PlayerPrefs.SetFloat("Sensitivity", sliderValue);
        // In the menu there may be no local player yet. The value is still applied to Menu and
        // saved to PlayerPrefs either way.
        if(gameManager.LocalPlayer != null)
        {
            gameManager.LocalPlayer.GetComponent<PlayerMovement>().Camera.GetComponent<LookWithMouse>().ChangeMouseSensitivity(sliderValue);
        }
        
    }

    public void UI_SetQualityLevel(int index)
    {
        QualitySettings.SetQualityLevel(index);
        PlayerPrefs.SetInt("Quality", index);
    }

    /// <summary>
    /// By the time the lobby is joined, Photon has settled on a region, so the dropdown is synced
    /// to the actual CloudRegion here.
    /// </summary>
    public override void OnJoinedLobby()
    {
        SetRegionSelectValue();
    }

    private void SetRegionSelectValue()
    {
        switch (PhotonNetwork.CloudRegion)
        {
            case "asia/*":
                regionSelect.value = 0;
                break;
            case "au/*":
                regionSelect.value = 1;
                break;
            case "cae/*":
                regionSelect.value = 2;
                break;
            case "eu/*":
                regionSelect.value = 3;
                break;
            case "in/*":
                regionSelect.value = 4;
                break;
            case "jp/*":
                regionSelect.value = 5;
                break;
            case "ru/*":
                regionSelect.value = 6;
                break;
            case "rue/*":
                regionSelect.value = 7;
                break;
            case "za/*":
                regionSelect.value = 8;
                break;
            case "sa/*":
                regionSelect.value = 9;
                break;
            case "kr/*":
                regionSelect.value = 10;
                break;
            case "us/*":
                regionSelect.value = 11;
                break;
            case "usw/*":
                regionSelect.value = 12;
                break;
        }
    }

    /// <summary>
    /// An index outside 0–4 leaves both x and y at 0. Start treats a saved width of 0 as a first
    /// run.
    /// </summary>
    public void UI_SetResolution(int index)
    {
        int x = 0;
        int y = 0;
        switch (index)
        {
            case 0:
                x = 3840;
                y = 2160;
                break;
            case 1:
                x = 2560;
                y = 1440;
                break;
            case 2:
                x = 1920;
                y = 1080;
                break;
            case 3:
                x = 1366;
                y = 768;
                break;
            case 4:
                x = 1280;
                y = 720;
                break;
        }
        Screen.SetResolution(x, y, true);
        PlayerPrefs.SetFloat("ResolutionX", x);
        PlayerPrefs.SetFloat("ResolutionY", y);
    }

    public void UI_ChangeRegion(int index)
    {
        // The region cannot change while in a room. The request is dropped with a message and is
        // not queued for later.
        if (PhotonNetwork.InRoom)
        {
            networkInfo.text = "You're currently in a room. Leave to change this option.";
            return;
        }
        if (PhotonNetwork.IsConnected)
        {
            // Connecting is refused until the disconnect is done, so OnDisconnected comes back here.
            _regionToConnect = index;
            PhotonNetwork.Disconnect();
            return;
        }
        switch (index)
        {
            case 0:
                PhotonNetwork.ConnectToRegion("asia");
                break;
            case 1:
                PhotonNetwork.ConnectToRegion("au");
                break;
            case 2:
                PhotonNetwork.ConnectToRegion("cae");
                break;
            case 3:
                PhotonNetwork.ConnectToRegion("eu");
                break;
            case 4:
                PhotonNetwork.ConnectToRegion("in");
                break;
            case 5:
                PhotonNetwork.ConnectToRegion("jp");
                break;
            case 6:
                PhotonNetwork.ConnectToRegion("ru");
                break;
            case 7:
                PhotonNetwork.ConnectToRegion("rue");
                break;
            case 8:
                PhotonNetwork.ConnectToRegion("za");
                break;
            case 9:
                PhotonNetwork.ConnectToRegion("sa");
                break;
            case 10:
                PhotonNetwork.ConnectToRegion("kr");
                break;
            case 11:
                PhotonNetwork.ConnectToRegion("us");
                break;
            case 12:
                PhotonNetwork.ConnectToRegion("usw");
                break;
        }
        // The index is saved even if the switch above does not handle it, and in that case no
        // connection is started.
        PlayerPrefs.SetInt("NetworkRegion", index);
        SetRegionSelectValue();
        networkInfo.text = "Reconnecting to network, please wait...";
    }


    

    /// <summary>
    /// Acts only on disconnects that UI_ChangeRegion asked for. The pending index is cleared before
    /// the retry, so any later disconnect does not trigger another reconnect.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        if (_regionToConnect != -1)
        {
            int region = _regionToConnect;
            _regionToConnect = -1;
            UI_ChangeRegion(region);
        }
    }

    public override void OnConnected()
    {
        networkInfo.text = "Connected to network.";
    }

}
