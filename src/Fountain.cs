/*
 * A networked ground fountain firework. Ignite sends an RPC to every client. Each client marks the
 * fountain ignited, burns the fuse for a random time between minFuseTime and maxFuseTime, and then
 * explodes it. The explosion hides the top, plays the sound and starts one coroutine per step, so
 * all steps run side by side.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// One particle phase of the fountain: it starts delay seconds after the explosion and plays for a
/// random time from minTime to maxTime.
/// </summary>
[System.Serializable]
public class FountainStep
{
    public float delay;
    public float minTime;
    public float maxTime;
    public ParticleSystem particle;
}

public class Fountain : MonoBehaviourPun
{
    private bool _isNoDelay = false;
    private bool _isIgnited = false;
    private bool _isDone = false;

    [Header("Main Properties")] [SerializeField]
    private GameObject blownTop;
    [SerializeField] private float minFuseTime;
    [SerializeField] private float maxFuseTime;
    [SerializeField] private Fuse fuse;
    [SerializeField] private AudioSource fountainSound;
    [SerializeField] private GameObject lightingObject;
    [SerializeField] private FountainStep[] fountainSteps;

    public void FireNoDelay()
    {
        // Buffered, so players who join later also get the zero fuse times.
        photonView.RPC("FireNoDelayRPC", RpcTarget.AllBuffered);
    }

    [PunRPC]
    public void FireNoDelayRPC()
    {
        minFuseTime = 0;
        maxFuseTime = 0;
        
    }
    public void Ignite()
    {
        // _isIgnited is set only when the RPC runs, so this check stops further sends once this
        // client has received one.
        if (!_isIgnited)
        {
            photonView.RPC("IgniteRPC", RpcTarget.All);
        }
    }

    [PunRPC]
    private IEnumerator IgniteRPC()
    {
        _isIgnited = true;
        if (!_isNoDelay)
        {
            var fuseTime = Random.Range(minFuseTime, maxFuseTime);
            fuse.LightFuse(fuseTime);
            yield return new WaitForSeconds(fuseTime);

            Explode();
        }
        else
        {
            Explode();
        }
    }
    
    private void Explode()
    {
        blownTop.SetActive(false);
        fountainSound.Play();
        foreach (FountainStep fs in fountainSteps)
        {
            // Each step is started by name as its own coroutine, so the loop does not wait for any
            // step to finish.
            StartCoroutine("StartStep", fs);
        }
    }

    private IEnumerator StartStep(FountainStep fs)
    {
        // All steps share lightingObject: each turns it on at its start and off at its end, so
        // with overlapping steps its state follows the step that touched it last.
        if (lightingObject != null)
        {
            lightingObject.SetActive(true);
        }
        yield return new WaitForSeconds(fs.delay);
        fs.particle.gameObject.SetActive(true);
        fs.particle.Play();

        float effectTime = Random.Range(fs.minTime, fs.maxTime);
        yield return new WaitForSeconds(effectTime);
        fs.particle.Stop();

        if (lightingObject != null)
        {
            lightingObject.SetActive(false);
        }
    }
}
