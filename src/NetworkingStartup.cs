/*
 * Connects to Photon on start, joins the lobby once connected, and hides the loading canvas when
 * the lobby is joined. In tutorial mode it then disconnects on purpose. The disconnect callback
 * switches to offline mode and creates a hidden one-player room.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class NetworkingStartup : MonoBehaviourPunCallbacks
{
    [SerializeField] private bool tutorial;

    [SerializeField] private Canvas networkLoading;

    private void Start()
    {
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        if (!PhotonNetwork.InRoom)
        {
            PhotonNetwork.JoinLobby();
        }
    }

    public override void OnConnected()
    {
        if (!PhotonNetwork.InRoom)
        {
            PhotonNetwork.JoinLobby();
        }
    }

    public override void OnJoinedLobby()
    {
        networkLoading.enabled = false;

        if (tutorial)
        {
            PhotonNetwork.Disconnect();
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        if (tutorial)
        {
            PhotonNetwork.OfflineMode = true;

            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 1;
            roomOptions.IsVisible = false;

            // The int overload of Random.Range excludes its upper bound, so the suffix runs from 0
            // to 9998.
            PhotonNetwork.JoinOrCreateRoom("Offline Room" + UnityEngine.Random.Range(0, 9999), roomOptions, null);
        }
    }
}
