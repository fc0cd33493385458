/*
 * Shows one lobby room's name and player count, and joins the room on click. The stored "password"
 * property decides the path. An empty password joins directly. Otherwise the text in RoomListing's
 * password field must match exactly, and the incorrect-password notice is shown or hidden to match
 * the result.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
public class RoomListingSingle : MonoBehaviourPun
{
    [SerializeField] private TextMeshProUGUI roomtext;
    [SerializeField] private TextMeshProUGUI playersText;

    public string Password { get; set; }
    public RoomInfo RoomInfo { get; set; }
    public void SetRoomInfo(RoomInfo roomInfo)
    {
        roomtext.text = roomInfo.Name;
        playersText.text = roomInfo.PlayerCount.ToString();
        RoomInfo = roomInfo;
    }

    public void OnClicked()
    {
        // This value comes from the lobby-visible properties set in RoomListing.CreateRoom.
        string password = (string)RoomInfo.CustomProperties["password"];
        if (password.Length == 0)
        {
            // Joins by the name shown in roomtext, which SetRoomInfo copied from RoomInfo.Name.
            PhotonNetwork.JoinRoom(roomtext.text);
        }
        else
        {
            if (GameManager.gameManager.RoomListing.RoomPassword.text == password)
            {
                GameManager.gameManager.RoomListing.PasswordIncorrect.SetActive(false);
                PhotonNetwork.JoinRoom(roomtext.text);
            }
            else
            {
                GameManager.gameManager.RoomListing.PasswordIncorrect.SetActive(true);
            }
        }
        
    }
}
