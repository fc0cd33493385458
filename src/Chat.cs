/*
 * Runs a room-wide text chat over Photon RPCs. The master client announces each player who joins
 * or leaves, and the local player opens the input field with Y and sends with Return. Every
 * message is sent with AllBuffered, so players who join later get the earlier lines replayed. Each
 * received line is appended to chatText, and the panel starts a 20-second fade. While the field
 * has focus, the local player's movement and interaction components are switched off.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Chat : MonoBehaviourPunCallbacks
{
    [SerializeField] private TMP_Text chatText;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Image backgroundImage;

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        // Only the master client sends the notice, so each join is announced once rather than once
        // per client.
        if (PhotonNetwork.IsMasterClient)
        {
            photonView.RPC("PushMessageServerRPC", RpcTarget.AllBuffered,
            "<color=green>" + EscapeRichText(newPlayer.NickName) + " joined the game</color>");
        }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            photonView.RPC("PushMessageServerRPC", RpcTarget.AllBuffered,
            "<color=red>" + EscapeRichText(otherPlayer.NickName) + " left the game</color>");
        }
    }

    private void Update()
    {
        if (PhotonNetwork.InRoom)
        {
            // Y acts only when the field is empty, so typing a 'y' inside a message does not
            // toggle the chat.
            if (Input.GetKeyDown(KeyCode.Y) && inputField.text.Length == 0)
            {
                // Stops a running fade from RefreshChat; otherwise the tween would overwrite the
                // full alpha set on the next line.
                LeanTween.cancel(this.gameObject);
                GetComponent<CanvasGroup>().alpha = 1;

                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.firstSelectedGameObject = null;

                // If the field already has focus, this press hands control back to the player.
                // Otherwise it locks the player and focuses the field.
                if (inputField.isFocused == true)
                {
                    GameManager.gameManager.LocalPlayer.GetComponent<PlayerMovement>().enabled = true;
                    GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().enabled = true;

                    EventSystem.current.SetSelectedGameObject(null);
                }
                else
                {
                    GameManager.gameManager.LocalPlayer.GetComponent<PlayerMovement>().enabled = false;
                    GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().enabled = false;
                    inputField.Select();
                }
            }

            // Return always gives control back, even when the field is empty. Only non-empty text
            // is broadcast and then cleared.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                GameManager.gameManager.LocalPlayer.GetComponent<PlayerMovement>().enabled = true;
                GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().enabled = true;

                if (inputField.text.Length > 0)
                {
                    // The sender's name is not sent; each receiver reads it from the RPC's
                    // PhotonMessageInfo.
                    photonView.RPC("PushMessageRPC", RpcTarget.AllBuffered, inputField.text);
                    inputField.text = "";
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }

    /// <summary>
    /// Puts a zero-width space after every '&lt;' so TextMeshPro shows a typed tag such as
    /// "&lt;b&gt;" as text instead of parsing it. A null name becomes an empty string.
    /// </summary>
    private static string EscapeRichText(string text)
    {
        return text == null ? string.Empty : text.Replace("<", "<\u200B");
    }

    private void RefreshChat()
    {
        // The tween is bound to this gameObject, so the LeanTween.cancel in Update can stop it. It
        // takes alpha from 1 to 0 over 20 seconds.
        LeanTween.value(this.gameObject, 1, 0, 20).setOnUpdate((float val) =>
        {
            GetComponent<CanvasGroup>().alpha = val;
        });
    }

    [PunRPC]
    private void PushMessageRPC(string msg, PhotonMessageInfo info)
    {
        // Both the nickname and the text are escaped, so neither can inject rich-text tags.
        chatText.text += EscapeRichText(info.Sender.NickName) + ":" + EscapeRichText(msg) + "\n";
        RefreshChat();
    }

    [PunRPC]
    private void PushMessageServerRPC(string msg, PhotonMessageInfo info)
    {
        // The master client builds these messages with their own color tags, so msg is appended as
        // is and the tags render.
        chatText.text += "server" + ":" + msg + "\n";
        RefreshChat();
    }
}
