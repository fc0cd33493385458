/*
 * Stands a rocket in the tube. InsertRocket sends a buffered RPC with the rocket's view ID. Every
 * client finds that object, clears its motion and sets it upright so the bottom of its mesh bounds
 * sits at rocketPoint.
 */
using UnityEngine;
using Photon.Pun;

public class RocketTube : MonoBehaviourPun
{
    
    [SerializeField] private Transform rocketPoint;
    
    public void InsertRocket(GameObject obj)
    {
        photonView.RPC("InsertRocketRPC", RpcTarget.AllBuffered, obj.GetComponent<PhotonView>().ViewID);
    }

    [PunRPC]
    public void InsertRocketRPC(int id)
    {
        // Replayed for a late joiner, the rocket may be gone by then.
        var view = PhotonView.Find(id);
        if (view == null)
        {
            return;
        }

        var obj = view.gameObject;
        
        var meshBounds = obj.GetComponent<Spawnable>().ObjMesh.sharedMesh.bounds;
        // Lowest point of the mesh bounds in mesh space: for example, center (0, 1, 0) and
        // extents.y 0.2 give (0, 0.8, 0), so the rocket is placed 0.8 below rocketPoint.
        var meshLowerBounds = meshBounds.center + new Vector3(0, -meshBounds.extents.y, 0);
        var distanceBetweenPointAndLowerBounds = rocketPoint.position - meshLowerBounds;
        obj.transform.rotation = Quaternion.identity;
        obj.GetComponent<Rigidbody>().velocity = Vector3.zero;
        obj.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        obj.transform.position = distanceBetweenPointAndLowerBounds;
    }
}
