/*
 * Panel for a single FiringSystem. It steps through the system's modules, edits a module's delay
 * across the network, and places labelled marker sprites over every firework connected to any
 * module. SetFiringSystem must be called first, because the handlers use the connected system.
 * Delay edits go out as a buffered RPC carrying module index, delay and the system's ViewID, so
 * every client, including later joiners, applies them to its own FiringSystem. Markers are kept in
 * currentSpawnedSprites so later calls can remove them.
 */
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class FiringSystemUI : MonoBehaviourPun
{
    private FiringSystem connectedFiringSystem;
    
    [SerializeField]
    private TextMeshProUGUI currentModuleText;

    [SerializeField] 
    private List<GameObject> currentSpawnedSprites = new List<GameObject>();

    [SerializeField] 
    private GameObject fireworkSpritePrefab;
    
    [SerializeField]
    private int curModule = 0;

    [SerializeField]
    private TMP_InputField moduleDelay;

    public FiringSystem ConnectedFiringSystem => connectedFiringSystem;

    public int CurModule => curModule;

    public void SetFiringSystem(FiringSystem fs)
    {
        this.connectedFiringSystem = fs;
    }

    public void UI_OnConnectButton()
    {
        DisplayCurrentFireworks();

        // Markers are refreshed before the local player switches into connect mode.
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().OnConnectFireworksMode();
    }

    public void UI_OnShowConnectedFireworks()
    {
        DisplayCurrentFireworks();
    }

    public void UI_OnFireButton()
    {
        connectedFiringSystem.Fire();
    }

    public void UI_OnModuleDelayUpdate(string delay)
    {
        object[] variables = new object[3];
        variables[0] = curModule;
        variables[1] = float.Parse(delay);
        variables[2] = connectedFiringSystem.GetComponent<PhotonView>().ViewID;

        // Call the event locally first, the send it to other players via the same event
        photonView.RPC("ModuleDelayRPC", RpcTarget.AllBuffered, variables);
    }

    [PunRPC]
    void ModuleDelayRPC(object[] variables)
    {
         // The target FiringSystem is found by ViewID, so each client edits its own instance of
         // the same networked object.
         FiringSystem fs = PhotonView.Find((int)variables[2]).GetComponent<FiringSystem>();
         fs.getModuleByIndex((int)variables[0]).delay = (float)variables[1];
    }

    public void NextModule()
    {
        // The module index ends at 17. At 16 it rises to 17 and then stops, so modules 0 to 17 can
        // be reached, shown as 1 to 18.
        if (curModule <= 16)
        {
            curModule++;
        }

        UpdateModuleText();
    }

    public void BackModule()
    {
        if(curModule > 0)
        {
            curModule--;
        }

        UpdateModuleText();
    }

    public void DisplayCurrentFireworks()
    {

        // When markers exist, each call removes the first one, destroys it and calls itself again.
        // The chain ends in a call that finds the list empty and spawns a fresh set, so this
        // method always rebuilds the markers. For example, with 2 markers, two nested calls remove
        // them and a third spawns the new ones.
        if (currentSpawnedSprites.Count > 0)
        {
            for (int i = 0; i < currentSpawnedSprites.Count;)
            {
                GameObject spr = currentSpawnedSprites[i].gameObject;

                currentSpawnedSprites.Remove(currentSpawnedSprites[i]);
                Destroy(spr);
                DisplayCurrentFireworks();
                return;
            }

        } else
        {
            for (int i = 0; i < connectedFiringSystem.getModules().Length; i++)
            {
                for (int j = 0; j < connectedFiringSystem.getModuleByIndex(i).connectedFireworks.Count; j++)
                {
                    Module module = connectedFiringSystem.getModuleByIndex(i);

                    GameObject spr = Instantiate(fireworkSpritePrefab);
                    // The marker sits above the firework. Its y is the firework's y, plus the full
                    // height of the ObjMesh renderer bounds (extents.y * 2), plus 1. For example,
                    // a firework at y 0 with extents.y 0.5 gives a marker at y 2.
                    Vector3 spawnPos = new Vector3(module.connectedFireworks[j].transform.position.x,
                        module.connectedFireworks[j].transform.position.y + module.connectedFireworks[j].GetComponent<Spawnable>().ObjMesh.GetComponent<Renderer>().bounds.extents.y * 2f + 1f,
                        module.connectedFireworks[j].transform.position.z);
                    spr.transform.position = spawnPos;


                    currentSpawnedSprites.Add(spr);

                    // The label uses the one-based module number and that module's delay at the
                    // time of spawning.
                    spr.GetComponent<ConnectedFireworkSprite>().SetText($"Module: {i + 1}\nDelay: {module.delay}");
                }
            }
        }
    }

    public void DeleteDisplayedFireworks()
    {

        // Uses the same remove-and-recurse chain as DisplayCurrentFireworks but has no spawning
        // branch, so it ends with an empty list and no markers.
        if (currentSpawnedSprites.Count > 0)
        {
            for (int i = 0; i < currentSpawnedSprites.Count;)
            {
                GameObject spr = currentSpawnedSprites[i].gameObject;
                currentSpawnedSprites.Remove(currentSpawnedSprites[i]);
                Destroy(spr);
                DeleteDisplayedFireworks();
                return;
            }

        }
    }


    void UpdateModuleText()
    {
        // DisableConnectFireworksMode is called on the local player each time the selected module
        // changes.
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().DisableConnectFireworksMode();

        int name = curModule + 1;
        currentModuleText.text = "Module: " + name.ToString();
        moduleDelay.text = connectedFiringSystem.getModuleByIndex(curModule).delay.ToString();
    }

    


}
