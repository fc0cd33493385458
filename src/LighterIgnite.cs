using UnityEngine;

public class LighterIgnite : MonoBehaviour
{
    /// <summary>
    /// Needs a trigger collider and a Rigidbody on one side. Every entering collider is passed on,
    /// not only fireworks.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        //Turning on any intercepting firework
        GameManager.gameManager.CheckFirework.LightFirework(other.transform);
    }
}
