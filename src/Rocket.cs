/*
 * A networked rocket firework. Ignite sends an RPC to every client; each client burns the fuse for
 * a random time and then starts Launch. The launch effect and sound play for launchTime while the
 * rocket stands still. Then its Rigidbody turns dynamic, and Fly pushes it along its up axis every
 * 0.03 s with a thrust that changes each tick. After a random delay it bursts, flashes, plays its
 * sound delayed by distance and destroys itself, first freeing the effects that must outlive it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.VFX;
using Photon.Pun;

public class Rocket : MonoBehaviourPun
{
    private bool _isIgnited = false;
    private bool _isNoDelay = false;
    
    [Header("Main Properties")] 
    [SerializeField] private float minFuseTime;
    [SerializeField] private float maxFuseTime;
    [SerializeField] private float launchPower;
    [SerializeField] private AudioSource launchSound;
    [SerializeField] private float minDelay;
    [SerializeField] private float maxDelay;
    [SerializeField] private VisualEffect explosionEffect;
    [SerializeField] private AudioSource explosionSound;
    /// <summary>
    /// Factor applied to launchPower on every Fly tick; below 1 the thrust fades, above 1 it grows.
    /// </summary>
    [SerializeField] private float launchSlowdown;
    [SerializeField] private Fuse fuse;
    [SerializeField] private Light flash;

    [Header("Additional Properties")] 
    [SerializeField] private VisualEffect launchEffect;
    [SerializeField] private VisualEffect trailEffect;
    
    [SerializeField] private VisualEffect preburnerEffect;
    [SerializeField] private float preburnerMinTime;
    [SerializeField] private float preburnerMaxTime;
    [SerializeField] private float preburnerMinDelay;
    [SerializeField] private float preburnerMaxDelay;
    
    /// <summary>
    /// How long the rocket waits on the spot with the launch effect playing before it lifts.
    /// </summary>
    [SerializeField] private float launchTime;

    public void Ignite()
    {
        // _isIgnited is set only when the RPC runs, so this stops further sends once this client
        // has received one; this RPC is not buffered.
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
            StartCoroutine("Launch");
        }
        else
        {
            StartCoroutine("Launch");
        }

    }
    
    [PunRPC]
    private IEnumerator Launch()
    {
        if (!PhotonNetwork.LocalPlayer.IsLocal) yield break;
        if (launchEffect != null)
        {
            launchEffect.gameObject.SetActive(true);
            launchEffect.Play();
        }
        launchSound.Play();
        yield return new WaitForSeconds(launchTime);
        if (launchEffect != null)
        {
            launchEffect.Stop();
        }

        var rocketRigidbody = GetComponent<Rigidbody>();
        // Physics is turned on only here, so the rocket stays where it stands until launchTime has
        // passed.
        rocketRigidbody.isKinematic = false;
        rocketRigidbody.useGravity = true;
        // Integer ranges, so the nudge is -25 to 24 on each axis.
        rocketRigidbody.AddForce(new Vector3(Random.Range(-25, 25),
            Random.Range(-25, 25),
            Random.Range(-25, 25)));
        // Not cancelled here; the timer ends when the rocket is destroyed.
        InvokeRepeating("Fly", 0, 0.03f);
        if (trailEffect != null)
        {
            trailEffect.gameObject.SetActive(true);
            trailEffect.Play();
        }
        if (preburnerEffect != null)
        {
            StartCoroutine("IgnitePreburner");
        }
        var launchDelay = Random.Range(minDelay, maxDelay);
        yield return new WaitForSeconds(launchDelay);
        
        // Explosion, trail and flash are unparented before Destroy(gameObject) so they survive the
        // rocket; the flash itself is removed 2 s later.
        explosionEffect.transform.parent = null;
        explosionEffect.gameObject.SetActive(true);
        explosionEffect.Play();
        if (trailEffect != null)
        {
            trailEffect.transform.parent = null;
            trailEffect.Stop();
        }
        flash.enabled = true;
        flash.GetComponent<LightFadeout>().StartLight();
        flash.transform.parent = null;
        Destroy(flash.gameObject, 2f);
        var distToPlayer = Vector3.Distance(transform.position, GameManager.gameManager.LocalPlayer.transform.position);
        // Sound lags by the distance to the local player divided by 450 seconds, so 900 units away
        // gives 2 s.
        yield return new WaitForSeconds(distToPlayer/450);
        explosionSound.maxDistance *= 3;
        explosionSound.Play();
        GameManager.gameManager.DSS.PlaySound(explosionSound.gameObject);
        Destroy(gameObject);
    }
    
    [PunRPC]
    public void FireNoDelayRPC()
    {
        minFuseTime = 0;
        maxFuseTime = 0;
    }

    private void Fly()
    {
        // Thrust changes geometrically and the field itself is changed. For example, launchPower
        // 100 with launchSlowdown 0.95 gives 95, then 90.25, and about 36 after 20 ticks (0.6 s).
        // The push follows the rocket's current up.
        launchPower *= launchSlowdown;
        GetComponent<Rigidbody>().AddForce(transform.up * launchPower);
    }

    /// <summary>
    /// The preburner starts after a random delay d and stops at a random time t counted from the
    /// same start, so it plays for t - d; for example, a delay of 1 and a time of 3 give 2 s.
    /// </summary>
    private IEnumerator IgnitePreburner()
    {
        var randomPreburnerDelayTime = UnityEngine.Random.Range(preburnerMinDelay, preburnerMaxDelay);
        yield return new WaitForSeconds(randomPreburnerDelayTime);
        var randomPreburnerSafeTime = UnityEngine.Random.Range(preburnerMinTime, preburnerMaxTime);
        preburnerEffect.gameObject.SetActive(true);
        preburnerEffect.Play();
        yield return new WaitForSeconds(randomPreburnerSafeTime - randomPreburnerDelayTime);
        preburnerEffect.transform.parent = null;
        preburnerEffect.Stop();
    }

    public void FireNoDelay()
    {
        // Buffered, so late joiners also get zero fuse times.
        photonView.RPC("FireNoDelayRPC", RpcTarget.AllBuffered);
    }
}
