/*
 * Recognises and lights the firework components on a transform. CheckObject reports whether any of
 * six component types (Cake, Rocket, Pellet, Mortar, Firecracker, Fountain) is present, and the
 * two lighting methods call each one it finds. The checks are separate ifs rather than else-ifs,
 * so an object that carries several of these components has every one of them ignited.
 * LightFireworkNoDelay works the same way but first calls FireNoDelay on each component it finds.
 */
using UnityEngine;
using Photon.Pun;
public class CheckFirework : MonoBehaviour
{
    /// <summary>
    /// Returns true at the first component it finds. The order of the checks only changes which
    /// lookup stops early, never the result.
    /// </summary>
    public bool CheckObject(Transform obj)
    {
        if (obj.GetComponent<Cake>())
        {
            return true;
        }
        if (obj.GetComponent<Rocket>())
        {
            return true;
        }
        if (obj.GetComponent<Pellet>())
        {
            return true;
        }
        if (obj.GetComponent<Mortar>())
        {
            return true;
        }
        if (obj.GetComponent<Firecracker>())
        {
            return true;
        }
        if (obj.GetComponent<Fountain>())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// An object with none of the six components is left untouched and raises no error.
    /// </summary>
    public void LightFirework(Transform obj)
    {
        if (obj.GetComponent<Cake>())
        {
            obj.GetComponent<Cake>().Ignite();
        }
        if (obj.GetComponent<Rocket>())
        {
            obj.GetComponent<Rocket>().Ignite();
        }
        if (obj.GetComponent<Pellet>())
        {
            obj.GetComponent<Pellet>().IgnitePelletRPC();
        }
        if (obj.GetComponent<Mortar>())
        {
            // A Mortar is ignited with the view ID of a PhotonView on the same object, so a mortar
            // object must also carry a PhotonView or this line throws.
            obj.GetComponent<Mortar>().Ignite(obj.GetComponent<PhotonView>().ViewID);
        }
        if (obj.GetComponent<Firecracker>())
        {
            obj.GetComponent<Firecracker>().Ignite();
        }
        if (obj.GetComponent<Fountain>())
        {
            obj.GetComponent<Fountain>().Ignite();
        }
    }
    public void LightFireworkNoDelay(Transform obj)
    {
        if (obj.GetComponent<Cake>())
        {
            // Every branch calls FireNoDelay before the matching ignite call, and this order is
            // the same for all six types.
            obj.GetComponent<Cake>().FireNoDelay();
            obj.GetComponent<Cake>().Ignite();
        }
        if (obj.GetComponent<Rocket>())
        {
            obj.GetComponent<Rocket>().FireNoDelay();
            obj.GetComponent<Rocket>().Ignite();
        }
        if (obj.GetComponent<Pellet>())
        {
            obj.GetComponent<Pellet>().FireNoDelay();
            obj.GetComponent<Pellet>().IgnitePelletRPC();
        }
        if (obj.GetComponent<Mortar>())
        {
            obj.GetComponent<Mortar>().FireNoDelay();
            obj.GetComponent<Mortar>().Ignite(obj.GetComponent<PhotonView>().ViewID);
        }
        if (obj.GetComponent<Firecracker>())
        {
            obj.GetComponent<Firecracker>().FireNoDelay();
            obj.GetComponent<Firecracker>().Ignite();
        }
        if (obj.GetComponent<Fountain>())
        {
            obj.GetComponent<Fountain>().FireNoDelay();
            obj.GetComponent<Fountain>().Ignite();
        }
    }
}
