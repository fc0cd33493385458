/*
 * Starts a light fade when spawned and destroys the object after lightLastTime seconds.
 */
using UnityEngine;

public class CakeLaunchLight : MonoBehaviour
{
    [SerializeField] private float lightLastTime = 2;

    private void Start()
    {
        GetComponent<LightFadeout>().StartLight();
        Destroy(gameObject, lightLastTime);
    }
}
