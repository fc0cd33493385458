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
            photonView.RPC("SetNicknameTextRPC", RpcTarget.AllBuffered, PhotonNetwork.NickName);

            PhotonNetwork.LocalPlayer.TagObject = this.gameObject;

            GameManager.gameManager.SetObject();

            foreach (MonoBehaviour component in modulesToEnable)
            {
                component.enabled = true;
            }

            playerCamera.SetActive(true);
        }
    }

    [PunRPC]
    public void SetNicknameTextRPC(string text)
    {
        playerNicknameText.text = text == null ? string.Empty : text.Replace("<", "<\u200B");
    }
}
