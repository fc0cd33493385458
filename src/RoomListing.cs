/*
 * Creates rooms that carry a password and keeps the lobby's room list UI up to date. CreateRoom
 * joins or creates a room named from the input field. It stores the password text as a custom
 * property that is also exposed to the lobby, so RoomListingSingle can read it from RoomInfo
 * before joining. OnRoomListUpdate applies Photon's incremental updates: rooms marked as removed
 * lose their row, and names not yet listed get a new one.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using System.Collections.Generic;

public class RoomListing : MonoBehaviourPunCallbacks
{
    [SerializeField] private Transform content;
    [SerializeField] private RoomListingSingle roomListing;
    [SerializeField] private TMP_InputField createRoomName;
    [SerializeField] private TMP_InputField roomPassword;
    [SerializeField] private GameObject passwordIncorrect;

    private List<RoomListingSingle> _listings = new List<RoomListingSingle>();

    public TMP_InputField RoomPassword { get { return roomPassword; } }

    public GameObject PasswordIncorrect { get { return passwordIncorrect; } }

    public void DisplayCreateRoom()
    {
        
    }

    public void CreateRoom()
    {
        // An empty room name does nothing. The password may be empty, which RoomListingSingle
        // treats as an open room.
        if(createRoomName.text.Length > 0)
        {
            RoomOptions roomOptions = new RoomOptions
            {
                MaxPlayers = 20
            };
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "password", roomPassword.text } };
            // Listing this key for the lobby is what makes it appear in RoomInfo.CustomProperties
            // in other clients' room lists.
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "password" };

            PhotonNetwork.JoinOrCreateRoom(createRoomName.text, roomOptions, null);
        }
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        foreach (RoomInfo info in roomList)
        {
            if (info.RemovedFromList)
            {
                int index = _listings.FindIndex(x => x.RoomInfo.Name == info.Name);
                if (index != -1)
                {
                    Destroy(_listings[index].gameObject);
                    _listings.RemoveAt(index);
                }
            }
            else
            {
                // Rooms already listed are not refreshed, so a row keeps the player count it had
                // when it was first created.
                int index = _listings.FindIndex(x => x.RoomInfo.Name == info.Name);
                if (index == -1)
                {
                    RoomListingSingle listing = Instantiate(roomListing, content);
                    if (listing != null)
                    {
                        listing.SetRoomInfo(info);
                        _listings.Add(listing);
                    }
                }
            }
        }
    }
}
