/*
 * Main menu controller that switches between menu panels, stores the nickname, and starts online
 * or single-player play through Photon. Single player works as a chain of callbacks. The click
 * sets singlePlayer and disconnects. OnDisconnected then turns on offline mode and joins a private
 * one-player room. When that room is left, OnLeftRoom turns offline mode off and reconnects with
 * the project settings. Joining any room shows the loading screen and hides this canvas and the
 * submenus.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviourPunCallbacks
{
    [SerializeField] 
    private GameObject[] menus;

    [SerializeField] 
    private GameObject loadingScreen;

    [SerializeField] 
    private TMP_InputField nicknameField;

    [SerializeField]
    private bool singlePlayer = false;
    
    [SerializeField]
    private float mouseSensitivity;

    public float MouseSensitivity
    {
        get { return mouseSensitivity; }
        set { mouseSensitivity = value; }
    }

    private void Start()
    {
        // PlayerPrefs returns an empty string when no nickname has been saved yet.
        nicknameField.text = PlayerPrefs.GetString("Nickname");
    }

    public override void OnLeftRoom()
    {
        if (singlePlayer)
        {
            // Offline mode is cleared before reconnecting, so ConnectUsingSettings goes back
            // online.
            PhotonNetwork.OfflineMode = false;
            singlePlayer = false;

            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public void UI_OnSingleplayerClicked()
    {
        singlePlayer = true;
        
        PhotonNetwork.Disconnect();
        
        loadingScreen.SetActive(true);
        loadingScreen.GetComponent<LoadingScreen>().StartLoading();
        this.GetComponent<Canvas>().enabled = false;
    }

    public void UI_OnTutorialClicked()
    {
        // singlePlayer stays false here, so the disconnect that follows does not make
        // OnDisconnected create an offline room.
        SceneManager.LoadScene(1);
        PhotonNetwork.Disconnect();
    }

    public override void OnJoinedRoom()
    {
        loadingScreen.SetActive(true);
        loadingScreen.GetComponent<LoadingScreen>().StartLoading();

        this.GetComponent<Canvas>().enabled = false;

        UI_DisableMenus();
    }

    
    public override void OnDisconnected(DisconnectCause cause)
    {
        if (singlePlayer)
        {
            PhotonNetwork.OfflineMode = true;

            RoomOptions options = new RoomOptions() { MaxPlayers = 1, IsVisible = false };

            // A random suffix from 0 to 9998 is added to the room name. MaxPlayers 1 and IsVisible
            // false keep the room to this client.
            PhotonNetwork.JoinOrCreateRoom("Offline Room" + Random.Range(0, 9999).ToString(), options, null);
            
            loadingScreen.SetActive(true);
            loadingScreen.GetComponent<LoadingScreen>().StartLoading();
        }
    }

    public void UI_ChangeNickname()
    {
        // Both paths set the same name and saved preference, so the nickname is updated whether or
        // not a room has been joined.
        if (PhotonNetwork.InRoom == false)
        {
            PhotonNetwork.NickName = nicknameField.text;
            PlayerPrefs.SetString("Nickname", nicknameField.text);
        }

        PhotonNetwork.NickName = nicknameField.text;
        PlayerPrefs.SetString("Nickname", nicknameField.text);
    }

    public void UI_DisableMenus()
    {
        foreach(var menu in menus)
        {
            // A menu without a Canvas is deactivated. A menu with one only has its Canvas
            // disabled, so its GameObject and scripts stay active. Afterwards menus[0] is
            // reactivated as the base panel.
            if(!menu.GetComponent<Canvas>() == true)
            {
                menu.SetActive(false);
            }
            else
            {
                menu.GetComponent<Canvas>().enabled = false;
            }
            

        }

        menus[0].SetActive(true);
    }

    public void UI_EnableMenu(int index)
    {
        // Opens the menu in the same Canvas-or-GameObject way. Because menus[0] is deactivated
        // last, passing 0 leaves menus[0] inactive.
        if (!menus[index].GetComponent<Canvas>() == true)
        {
            menus[index].SetActive(true);

        }
        else
        {
            menus[index].GetComponent<Canvas>().enabled = true;
        }



        menus[0].SetActive(false);
    }
}
