/*
 * Keeps a UI list of the players in the current Photon room. On joining it adds one row per
 * player, it adds or removes rows as players enter or leave, and it destroys every row on leaving
 * the room. _listings tracks the created rows so each can be found by its Player and destroyed.
 */
using UnityEngine;
using Photon.Pun;
using System.Collections.Generic;
using Photon.Realtime;

public class PlayerListing : MonoBehaviourPunCallbacks
{
    [SerializeField] private Transform content;
    [SerializeField] private PlayerListingSingle roomListing;

    private List<PlayerListingSingle> _listings = new List<PlayerListingSingle>();

    public override void OnLeftRoom()
    {
        int startIndex = _listings.Count;
        // Walks the list backwards and skips rows that are already destroyed, then clears the list
        // so the next room starts empty.
        for (int i = startIndex - 1; i >= 0; i--)
        {
            if (_listings[i] != null)
            {
                Destroy(_listings[i].gameObject);
            }
        }
        _listings.Clear();
    }

    public override void OnJoinedRoom()
    {
        GetCurrentRoomPlayers();
    }

    public void GetCurrentRoomPlayers()
    {
        foreach (KeyValuePair<int, Player> playerInfo in PhotonNetwork.CurrentRoom.Players)
        {
            AddPlayerListing(playerInfo.Value);
        }
    }

    private void AddPlayerListing(Player player)
    {
        PlayerListingSingle listing = Instantiate(roomListing);
        listing.transform.SetParent(content);
        // Scale is reset after reparenting because SetParent keeps the world scale by default,
        // which would otherwise leave the row wrongly sized under the canvas.
        listing.transform.localScale = Vector3.one;
        if (listing != null)
        {
            listing.SetRoomInfo(player);
            _listings.Add(listing);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        AddPlayerListing(newPlayer);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Finds the row by Player reference. A player who leaves without having a row is ignored.
        int index = _listings.FindIndex(x => x.Player == otherPlayer);
        if (index != -1)
        {
            Destroy(_listings[index].gameObject);
            _listings.RemoveAt(index);
        }
    }
}
