/*
 * Edits the per-slot settings of a connected FiringSystemController: the delay of each indexed
 * slot and the FiringSystem it points at. SetFiringSystemController must be called before any
 * button or field handler, because they all use the stored controller. Each edit is packed into an
 * object array of slot index, new value and the controller's PhotonView ViewID. It is sent as a
 * buffered RPC to all clients, and each client finds the controller by ViewID and applies the
 * change to its own copy.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;

public class FiringSystemControllerUI : MonoBehaviourPun
{
    private FiringSystemController connectedFiringSystemController;

    [SerializeField]
    private TextMeshProUGUI currentModuleText;

    [SerializeField]
    private int curFiringSystem;

    [SerializeField]
    private TMP_InputField moduleDelay, firingSystemID;

    public void SetFiringSystemController(FiringSystemController fs)
    {
        this.connectedFiringSystemController = fs;
    }

    public void UI_OnFireButton()
    {
        connectedFiringSystemController.Fire();
    }


    public void UI_OnModuleDelayUpdate(string delay)
    {
        object[] variables = new object[3];
        variables[0] = curFiringSystem;
        // float.Parse throws on text that is not a number, so the RPC is sent only when the input
        // parses.
        variables[1] = float.Parse(delay);
        variables[2] = connectedFiringSystemController.GetComponent<PhotonView>().ViewID;

        photonView.RPC("ModuleDelayRPC", RpcTarget.AllBuffered, variables);
    }


    public void UI_OnFiringSystemUpdate(string id)
    {
        object[] variables = new object[3];
        variables[0] = curFiringSystem;
        // int.Parse throws on text that is not an integer, so no RPC is sent for such input.
        variables[1] = int.Parse(id);
        variables[2] = connectedFiringSystemController.GetComponent<PhotonView>().ViewID;

        photonView.RPC("FiringSystemUpdateRPC", RpcTarget.AllBuffered, variables);
    }

    [PunRPC]
    void ModuleDelayRPC(object[] variables)
    {
        FiringSystemController instance = PhotonView.Find((int)variables[2]).GetComponent<FiringSystemController>();
        instance.getModuleByIndex((int)variables[0]).delay = (float)variables[1];
    }

    [PunRPC]
    void FiringSystemUpdateRPC(object[] variables)
    {
        FiringSystemController instance = PhotonView.Find((int)variables[2]).GetComponent<FiringSystemController>();
        // The slot gets whatever FindFiringSystemByID returns for the ID. UpdateModuleText treats
        // a null fs as unassigned and shows an empty ID field.
        FiringSystem newFS = GameManager.gameManager.FindFiringSystemByID((int)variables[1]);
        instance.getModuleByIndex((int)variables[0]).fs = newFS;
    }

    public void NextModule()
    {
        // The index tops out at 18. At 17 the check passes and it rises to 18; at 18 it stops.
        // That gives slots 0 to 18, shown as 1 to 19.
        if (curFiringSystem <= 17)
        {
            curFiringSystem++;
        }

        UpdateModuleText();
    }

    public void BackModule()
    {
        if (curFiringSystem > 0)
        {
            curFiringSystem--;
        }

        UpdateModuleText();
    }

    void UpdateModuleText()
    {
        // Slots are shown one-based, so index 0 is displayed as ID 1.
        int name = curFiringSystem + 1;
        currentModuleText.text = "Firing System ID: " + name.ToString();
        moduleDelay.text = connectedFiringSystemController.getModuleByIndex(curFiringSystem).delay.ToString();
        FiringSystem fs = connectedFiringSystemController.getModuleByIndex(curFiringSystem).fs;
        firingSystemID.text = fs != null ? fs.FiringSystemID.ToString() : "";
    }
}
