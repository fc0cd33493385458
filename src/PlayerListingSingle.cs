/*
 * Shows one player's nickname as a row. When the master client clicks another player's row, that
 * player's connection is closed through Photon. Clicking your own row, or clicking when you are
 * not the master client, does nothing.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;
using Photon.Realtime;

public class PlayerListingSingle : MonoBehaviourPun
{
    [SerializeField] private TextMeshProUGUI playerName;

    [SerializeField] private Player player;

    public Player Player
    {
        get { return player; }
    }

    public void SetRoomInfo(Player _player)
    {
        player = _player;
        playerName.text = player.NickName;
    }

    public void UI_OnClicked()
    {
        if(player != PhotonNetwork.LocalPlayer && PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CloseConnection(player);
        }
    }
}
