/*
 * Groups fireworks into timed modules of a firing system. The master client registers each system
 * through a buffered RPC, so all clients assign the same ID. Fire sends a buffered RPC, after
 * which each module waits its delay and the owning client lights that module's fireworks without
 * fuse delay.
 */
using System.Collections;
using System.IO.Pipes;
using Photon.Pun;
using TMPro;
using UnityEngine;

[System.Serializable]
public class Module
{
    public float delay;
    public void AddFirework(GameObject f)
    {
        connectedFireworks.Add(f);
    }
    /// <summary>
    /// Removes f, then calls itself so that each duplicate entry is removed too. Returning straight
    /// after the removal ends the foreach before the changed list is read again.
    /// </summary>
    public void RemoveFirework(GameObject f)
    {
        if (connectedFireworks.Count > 0)
        {
            Debug.Log("removing vuurwerk" + delay.ToString());
            foreach (GameObject firework in connectedFireworks)
            {
                if (firework == f)
                {
                    Debug.Log("removed vuurwerk" + delay.ToString());
                    connectedFireworks.Remove(f);

                    RemoveFirework(f);
                    return;
                }
            }
        }
    }
    public System.Collections.Generic.List<GameObject> connectedFireworks = new System.Collections.Generic.List<GameObject>();
}


public class FiringSystem : MonoBehaviourPun
{
    [SerializeField] private Module[] modules;
    [SerializeField] private TMP_Text firingSystemIDText;
    private int firingSystemID;

    public int FiringSystemID { get { return firingSystemID; } }

    private void OnEnable()
    {
        if (PhotonNetwork.IsMasterClient)
            photonView.RPC(nameof(AddFiringSystem), RpcTarget.AllBuffered);
    }
    [PunRPC]
    private void AddFiringSystem()
    {
        // This runs on every client in buffered order, so the counter, and with it the ID, match
        // everywhere. For example, the 7th system shows as 007.
        GameManager.gameManager.FiringSystemsInWorld++;

        GameManager.gameManager.AddFiringSystem(this);
        firingSystemIDText.text = GameManager.gameManager.FiringSystemsInWorld.ToString("000");
        firingSystemID = GameManager.gameManager.FiringSystemsInWorld;
    }

    public Module[] getModules()
    {
        return modules;
    }

    public Module getModuleByIndex(int i)
    {
        return modules[i];
    }

    public void Fire()
    {
        photonView.RPC(nameof(FireRPC), RpcTarget.AllBuffered);
    }
    [PunRPC]
    private void FireRPC()
    {
        foreach (Module module in modules)
        {
            StartCoroutine(nameof(FireModule), module);
        }
    }

    IEnumerator FireModule(Module mod)
    {
        yield return new WaitForSeconds(mod.delay);
        // Loops over a copy because RemoveFirework changes the list. Destroyed fireworks compare
        // equal to null and are dropped.
        foreach (GameObject f in mod.connectedFireworks.ToArray())
        {
            if (f == null)
            {
                mod.RemoveFirework(f);
                continue;
            }

            // Each firework is lit without its fuse delay. The module delay is the only timing.
            // Only the owner lights them, as lighting already reaches every client.
            if (photonView.IsMine)
            {
                GameManager.gameManager.CheckFirework.LightFireworkNoDelay(f.transform);
            }
        }
    }
}
