/*
 * Frees every firecracker in the pack on all clients, and the RPC is buffered for late joiners.
 */
using Photon.Pun;
using UnityEngine;

public class FirecrackerPack : MonoBehaviourPun
{
    [SerializeField] GameObject[] firecrackersInside;

    public void EmptyPack()
    {
        photonView.RPC(nameof(EmptyPackRPC), RpcTarget.AllBuffered);
    }
    [PunRPC]
    private void EmptyPackRPC()
    {
        foreach (GameObject firecracker in firecrackersInside)
        {
            // Only entries still held by a FixedJoint are unparented and released, and null or
            // loose entries are skipped.
            if (firecracker != null && firecracker.GetComponent<FixedJoint>())
            {
                firecracker.transform.parent = null;
                Destroy(firecracker.GetComponent<FixedJoint>());
            }
        }
    }
}
