/*
 * Dims this object's Light every 0.05 s to 70% of its intensity, without end.
 */
using UnityEngine;

public class LightFadeout : MonoBehaviour
{
    public void StartLight()
    {
        InvokeRepeating("LightFadeoutFunction", 0, 0.05f);
    }
    
    private void LightFadeoutFunction()
    {
        GetComponent<Light>().intensity *= 0.7f;
    }
}
