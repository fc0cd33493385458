/*
 * Shows an admin panel only to the Photon master client and lets it toggle day and night or clear
 * the map. Visibility is checked again on joining a room and each time a player leaves, because
 * the master client can change at those points. Clearing the map goes through a buffered RPC, so
 * every client, including players who join later, runs it.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;

public class AdminMenu : MonoBehaviourPunCallbacks
{
    [SerializeField]
    public GameObject adminMenu;
    [SerializeField]
    public TextMeshProUGUI adminText;


    public override void OnJoinedRoom()
    {
        UpdateAdminMenu();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        UpdateAdminMenu();
    }

    public void UpdateAdminMenu()
    {
        if(PhotonNetwork.IsMasterClient)
        {
            adminText.text = "Bruh Ur Owner Damn";
            adminMenu.SetActive(true);
        }
        else
        {
            adminText.text = "You're not the admin of the server take a cookie.";
            adminMenu.SetActive(false);
        }
    }


    public void UI_OnDayClick()
    {
        GameManager.gameManager.ChangeDayNight();
    }

    public void UI_OnCleanMap()
    {
        photonView.RPC("CleanMapRPC", RpcTarget.AllBuffered);
    }

    [PunRPC]
    public void CleanMapRPC(PhotonMessageInfo info)
    {
        // Each receiver checks who sent the call, so a clean request from a client that is not the
        // master does nothing.
        if (!info.Sender.IsMasterClient)
        {
            return;
        }

        // The firing-system counter and list are reset first. Then every Spawnable found on this
        // client is destroyed locally.
        GameManager.gameManager.FiringSystemsInWorld = 0;
        GameManager.gameManager.ClearFiringSystems();
        Spawnable[] spawnables = FindObjectsOfType<Spawnable>();
        foreach (var spawnable in spawnables)
        {
            Destroy(spawnable.gameObject);
        }
    }

}
