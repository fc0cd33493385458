using System.Collections;
using System.IO.Pipes;
using Photon.Pun;
using TMPro;
using UnityEngine;

[System.Serializable]
public class FiringSystemModule
{
    public FiringSystem fs;
    public float delay;
}


public class FiringSystemController : MonoBehaviourPun
{
    [SerializeField] private FiringSystemModule[] modules;

    public FiringSystemModule[] getModules()
    {
        return modules;
    }

    public FiringSystemModule getModuleByIndex(int i)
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
        foreach (FiringSystemModule module in modules)
        {
            // Delays run in parallel from the controller's fire call.
            StartCoroutine(nameof(FireModule), module);
        }
    }

    IEnumerator FireModule(FiringSystemModule mod)
    {
        yield return new WaitForSeconds(mod.delay);
        // An empty slot is skipped. A 2 s delay here plus a 1 s module delay lights that module at
        // 3 s. Only the owner fires the systems, as each system's Fire already reaches every client.
        if (mod.fs != null && photonView.IsMine)
        {
            mod.fs.Fire();
        }
    }
}
