/*
 * Sets up a spawned player object. Only on the owning client does it broadcast the nickname,
 * register itself as the local player's TagObject, notify GameManager, turn on the listed modules
 * and camera, and apply the menu's mouse sensitivity. On other clients the modules and camera stay
 * as they are, and only the nickname label gets filled in by the buffered RPC.
 */
using UnityEngine;
using Photon.Pun;
using TMPro;

public class PhotonPlayer : MonoBehaviourPun
{
    [SerializeField] public MonoBehaviour[] modulesToEnable;
    [SerializeField] public GameObject playerCamera;
    [SerializeField] public TMP_Text playerNicknameText;

    // Start is called before the first frame update
    public void Start()
    {
        if (photonView.IsMine)
        {
            // AllBuffered means players who join later also run this and see the label.
            photonView.RPC("SetNicknameTextRPC", RpcTarget.AllBuffered, PhotonNetwork.NickName);

            // TagObject is set before GameManager.SetObject is called, so that call comes after
            // the local player object is registered with Photon.
            PhotonNetwork.LocalPlayer.TagObject = this.gameObject;

            GameManager.gameManager.SetObject();

            foreach (MonoBehaviour component in modulesToEnable)
            {
                component.enabled = true;
            }

            playerCamera.SetActive(true);

            // The sensitivity the options set before this player existed.
            if (GameManager.gameManager.Menu != null)
            {
                playerCamera.GetComponent<LookWithMouse>().ChangeMouseSensitivity(GameManager.gameManager.Menu.GetComponent<Menu>().MouseSensitivity);
            }
        }
    }

    [PunRPC]
    public void SetNicknameTextRPC(string text)
    {
        // Inserts a zero-width space after each '<' so a nickname cannot inject TextMeshPro tags.
        // A null nickname shows as empty.
        playerNicknameText.text = text == null ? string.Empty : text.Replace("<", "<\u200B");
    }
}
