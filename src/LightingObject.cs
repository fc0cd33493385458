/*
 * When a fuse-tagged collider touches this object, asks the game manager's firework check to light
 * that collider's root object.
 */
using UnityEngine;

public class LightingObject : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Fuse") || other.CompareTag("Secondary Fuse"))
        {
            GameManager.gameManager.CheckFirework.LightFirework(other.transform.root);
        }
    }
}
