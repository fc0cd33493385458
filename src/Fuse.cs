/*
 * Animates a burning fuse for a given time. LightFuse starts a coroutine that shows the spark
 * animation and plays the effect and sound. It also scrolls the material's texture offset downward
 * on a repeating timer. When the time is up it stops the sound and effect, turns the light off and
 * cancels the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class Fuse : MonoBehaviour
{
    [SerializeField] private Animation fuseParticleAnimation;
    [SerializeField] private VisualEffect effect;
    [SerializeField] private AudioSource fuseSound;
    [SerializeField] private Light l;
    /// <summary>
    /// Used both as the timer interval (frequency / 100 seconds) and as a divisor of each tick's
    /// scroll, so raising it gives fewer ticks and smaller steps.
    /// </summary>
    [SerializeField] private float frequency = 10f;
    
    private Material fuseMaterial;
    private float _removeFragmentAmount;
    private MaterialPropertyBlock propertyBlock;

    private void Start()
    {
        // This renderer's own copy of the material, so the scroll shows on this fuse alone.
        fuseMaterial = GetComponent<MeshRenderer>().material;
        fuseMaterial.SetTextureOffset("_BaseColorMap", new Vector2(0, 0));
        propertyBlock = new MaterialPropertyBlock();
    }

    public void LightFuse(float time)
    {
        StartCoroutine("StartAnimation", time);
    }

    private IEnumerator StartAnimation(float time)
    {
        fuseParticleAnimation.gameObject.SetActive(true);
        fuseMaterial.SetTextureOffset("_BaseColorMap", new Vector2(0, 0));
        effect.Play();
        fuseSound.Play();
        // At the default frequency of 10 the timer ticks every 0.1 s, and the total scroll is
        // about 0.335 whatever the time. For time 2, each tick moves 0.335 / 2 / 10 = 0.01675 over
        // about 20 ticks.
        _removeFragmentAmount = 0.335f / time / frequency;
        // Clip speed is 5 / time, so time 2.5 plays it at speed 2, and longer fuses play it
        // slower.
        fuseParticleAnimation[fuseParticleAnimation.clip.name].speed = 5f / time;
        fuseParticleAnimation.Play();
        InvokeRepeating("RemoveFragmentOfFuse", 0, frequency / 100);
        yield return new WaitForSeconds(time);
        fuseSound.Stop();
        // Unparented first so the stopping effect stays where it is and is not moved or removed
        // along with the fuse.
        effect.transform.parent = null;
        effect.Stop();
        l.enabled = false;
        // Cancels every Invoke on this component, which here is the scroll timer.
        CancelInvoke();
    }
    
    private void RemoveFragmentOfFuse()
    {
        fuseMaterial.SetTextureOffset("_BaseColorMap", new Vector2(0,
            fuseMaterial.GetTextureOffset("_BaseColorMap").y - _removeFragmentAmount));
    }
}
