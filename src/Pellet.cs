/*
 * A firework shell, or one of its sub-pellets, networked through Photon. IgnitePelletRPC makes
 * every client run IgnitePelletRPCCall, which picks a path by what is set. A fuse and a mortar
 * mean burn the fuse and then launch; a fuse alone means burn it and burst from the ground; no
 * fuse means go straight to PelletInit. PelletInit runs the trail, spin, preburner, burst, child
 * pellets, flash and distance-delayed sound. Destroy then detaches the lasting effects and removes
 * or hides the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using Photon.Pun;

public class Pellet : MonoBehaviourPun
{
    [Header("Main Properties")] 
    [SerializeField] private float minExplosionDelay;
    [SerializeField] private float maxExplosionDelay;

    [SerializeField] private float minPreburnerBurnout;
    [SerializeField] private float maxPreburnerBurnout;
    [SerializeField] private VisualEffect preburnerEffect;
    [SerializeField] private AudioSource preburnerSound;
    [SerializeField] private VisualEffect explosionEffect;
    [SerializeField] private AudioSource explosionSound;
    [SerializeField] private VisualEffect pelletTrail;

    [SerializeField] private float preburnerEffect2MinDelay;
    [SerializeField] private float preburnerEffect2MaxDelay;
    [SerializeField] private VisualEffect preburnerEffect2;
    [SerializeField] private AudioSource preburnerSound2;

    [SerializeField] private Light flash;

    /// <summary>
    /// Read through both LaunchPower and LaunchForce. The mortar pushes with it, and child pellets
    /// push with their own value. The flash also scales by it.
    /// </summary>
    [SerializeField] private float launchPower;
    [SerializeField] private float lightLast;
    
    [SerializeField] private bool nonRandomRotation;

    /// <summary>
    /// Child pellets stay hidden until the burst, then are freed, pushed and ignited on each
    /// client.
    /// </summary>
    [SerializeField] private Pellet[] multiPellets;

    [SerializeField] private float minSpin;
    [SerializeField] private float maxSpin;

    /// <summary>
    /// When set, the preburner's VisualEffect component is destroyed at the end of PelletInit.
    /// </summary>
    [SerializeField] private bool destroyPreburner;

    [Header("Shell Properties")]
    private Mortar _mortarIn;

    [SerializeField] private Transform fusePosFolded;
    [SerializeField] private Transform fusePosUnfolded;
    [SerializeField] private GameObject quickmatchFolded;
    [SerializeField] private GameObject quickmatchUnfolded;
    [SerializeField] private float minFuseTime;
    [SerializeField] private float maxFuseTime;
    [SerializeField] private Fuse fuse;

    /// <summary>
    /// Set on each client as its fuse path starts, so a second ignite does nothing, and
    /// Mortar.LaunchRPC launches only a lit shell.
    /// </summary>
    private bool _isLit;
    [SerializeField] private AudioSource launchOnGroundSound;
    [SerializeField] private VisualEffect particleOnGround;
    
    public float LaunchPower => launchPower;
    public Mortar Mortar
    {
        get => _mortarIn;
        set => _mortarIn = value;
    }

    public float LaunchForce => launchPower;

    public bool IsLit => _isLit;

    public void IgnitePelletRPC()
    {
        // Buffered, so late joiners replay the ignition; each client then runs IgnitePelletRPCCall
        // itself.
        photonView.RPC("IgnitePelletRPCCall", RpcTarget.AllBuffered);
    }
    
    /// <summary>
    /// Makes the same choice as IgnitePelletRPCCall, but only on this client and with no RPC.
    /// PelletInit calls it on child pellets because every client reaches that point on its own.
    /// </summary>
    public void IgnitePellet()
    {
        if (fuse != null)
        {
            if (_mortarIn != null)
            {
                StartCoroutine("StartMortarLaunch");
            }
            else
            {
                StartCoroutine("ShellOnGround");
            }
        }
        else
        {
            StartCoroutine("PelletInit");
        }
    }

    [PunRPC]
    public void IgnitePelletRPCCall()
    {
        if (fuse != null)
        {
            if (_mortarIn != null)
            {
                StartCoroutine("StartMortarLaunch");
            }
            else
            {
                StartCoroutine("ShellOnGround");
            }
        }
        else
        {
            StartCoroutine("PelletInit");
        }
    }

    private IEnumerator StartMortarLaunch()
    {
        if (!_isLit)
        {
            _isLit = true;
            var fuseTime = UnityEngine.Random.Range(minFuseTime, maxFuseTime);
            fuse.LightFuse(fuseTime);
            yield return new WaitForSeconds(fuseTime);
            // Started before the launch, so the trail and preburner begin as the shell leaves the
            // tube. Only the owner launches, as the launch already reaches every client.
            StartCoroutine("PelletInit");
            if (photonView.IsMine)
            {
                _mortarIn.Launch();
            }
        }
    }
    /// <summary>
    /// For a shell lit away from a mortar: after the fuse, the ground burst is freed so it stays in
    /// place. It then waits 0.6 times a random explosion delay, for example 1.2 to 3 s for a 2 to 5
    /// s range. After that, PelletInit waits its own full delay again.
    /// </summary>
    private IEnumerator ShellOnGround()
    {
        if (!_isLit)
        {
            _isLit = true;
            var fuseTime = UnityEngine.Random.Range(minFuseTime, maxFuseTime);
            fuse.LightFuse(fuseTime);
            yield return new WaitForSeconds(fuseTime);

            particleOnGround.gameObject.SetActive(true);
            particleOnGround.transform.parent = null;
            particleOnGround.Play();
            launchOnGroundSound.Play();
            yield return new WaitForSeconds(
                UnityEngine.Random.Range(minExplosionDelay * 0.6f, maxExplosionDelay * 0.6f));
            StartCoroutine("PelletInit");
            // Runs right after PelletInit is started, so the freed ground burst is cleared 30 s
            // later even if the shell is already gone.
            Destroy(particleOnGround.gameObject, 30);
        }
    }

    /// <summary>
    /// Toggles based on whether the folded quickmatch is active, and moves the fuse to the matching
    /// point. Mortar calls it on both enter and exit, so the two calls undo each other.
    /// </summary>
    public void ChangeQuickmatchState()
    {
        if (quickmatchFolded.activeInHierarchy)
        {
            quickmatchFolded.SetActive(false);
            quickmatchUnfolded.SetActive(true);
            fuse.transform.position = fusePosUnfolded.position;
        }
        else
        {
            quickmatchFolded.SetActive(true);
            quickmatchUnfolded.SetActive(false);
            fuse.transform.position = fusePosFolded.position;
        }
    }

    private IEnumerator PelletInit()
    {
        if (pelletTrail != null)
        {
            pelletTrail.gameObject.SetActive(true);
            pelletTrail.Play();
        }

        // Relative torque about the local x and y axes, each random between minSpin and maxSpin.
        GetComponent<Rigidbody>().AddRelativeTorque(new Vector3(UnityEngine.Random.Range(minSpin, maxSpin),
            UnityEngine.Random.Range(minSpin, maxSpin), 0));
        
        if (preburnerEffect != null)
        {
            preburnerEffect.gameObject.SetActive(true);
            if (preburnerSound != null)
            {
                preburnerSound.Play();
            }

            preburnerEffect.Play();
            if (preburnerEffect2 != null)
            {
                StartCoroutine("LightPreburnerEffect2");
            }

            // Preburner time comes before the explosion delay; without a preburner, only the
            // explosion delay is waited.
            yield return new WaitForSeconds(
                UnityEngine.Random.Range(minPreburnerBurnout, maxPreburnerBurnout));
            preburnerEffect.Stop();
            Destroy(preburnerEffect.gameObject, 10);
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(minExplosionDelay, maxExplosionDelay));
        
        // Detached before playing so the burst stays where the shell was; nonRandomRotation keeps
        // it world-aligned, otherwise its rotation is random.
        if (nonRandomRotation && explosionEffect != null)
        {
            explosionEffect.transform.parent = null;
            explosionEffect.transform.rotation = Quaternion.identity;
        }
        else if (!nonRandomRotation && explosionEffect != null)
        {
            explosionEffect.transform.parent = null;
            explosionEffect.transform.rotation = UnityEngine.Random.rotation;
        }

        if (explosionEffect != null)
        {
            explosionEffect.gameObject.SetActive(true);
            explosionEffect.Play();
        }
        
        if (multiPellets.Length != 0)
        {
            foreach (Pellet pellet in multiPellets)
            {
                pellet.gameObject.transform.parent = null;
                pellet.gameObject.SetActive(true);
                // Each child is pushed along its own forward axis by its LaunchForce, plus an
                // integer push from -100 to 99 on each axis.
                pellet.GetComponent<Rigidbody>().AddForce(pellet.transform.forward * pellet.LaunchForce);
                pellet.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100),
                    UnityEngine.Random.Range(-100, 100)));
                pellet.IgnitePellet();
            }
        }
        // Freed and stopped now that the burst has happened, then removed 10 s later.
        if (preburnerEffect2 != null)
        {
            preburnerEffect2.transform.parent = null;
            preburnerEffect2.Stop();
            Destroy(preburnerEffect2.gameObject, 10);
        }
        
        if (flash != null)
        {
            // With launchPower 2400, the intensity doubles and the range grows by a third; 1200
            // keeps the intensity and cuts the range to two thirds.
            flash.intensity *= launchPower / 1200;
            flash.range *= launchPower / 1800;
            flash.enabled = true;
            flash.GetComponent<LightFadeout>().StartLight();
        }

        if (explosionSound != null)
        {
            // Sound lags by distance / 450 s, measured to this client's local player, so 900 units
            // away gives 2 s. Without a local player (back in the menu) it does not lag.
            var localPlayer = GameManager.gameManager.LocalPlayer;
            var distToPlayer = localPlayer != null ? Vector3.Distance(transform.position, localPlayer.transform.position) : 0;
            yield return new WaitForSeconds(distToPlayer / 450);
            GameManager.gameManager.DSS.PlaySound(explosionSound.gameObject);
            // Raises the sound's reach to five times its set maximum distance each time this runs.
            explosionSound.maxDistance *= 5;
            explosionSound.Play();
        }

        if (destroyPreburner)
        {
            // Destroys only the VisualEffect component, not its object.
            Destroy(preburnerEffect);
        }
        Destroy();
    }

    /// <summary>
    /// Runs beside PelletInit after a random delay; PelletInit stops and frees it after the burst.
    /// </summary>
    private IEnumerator LightPreburnerEffect2()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(preburnerEffect2MinDelay, preburnerEffect2MaxDelay));
        preburnerEffect2.gameObject.SetActive(true);
        if (preburnerSound2 != null)
        {
            preburnerSound2.Play();
        }

        preburnerEffect2.Play();
    }

    public void FireNoDelay()
    {
        // Buffered RPC that gives every client, late joiners included, zero fuse times, so the
        // fuse wait that follows is zero.
        photonView.RPC("FireNoDelayRPC", RpcTarget.AllBuffered);
    }

    [PunRPC]
    public void FireNoDelayRPC()
    {
        minFuseTime = 0;
        maxFuseTime = 0;
    }

    /// <summary>
    /// Effects and lights are unparented before the shell is hidden or destroyed, so they keep
    /// playing and are cleared by their own timers.
    /// </summary>
    private void Destroy()
    {
        if (explosionEffect != null)
        {
            explosionEffect.transform.parent = null;
            if (explosionEffect.transform.childCount > 0)
            {
                Destroy(explosionEffect.transform.GetChild(0).gameObject, 30f);
                explosionEffect.transform.GetChild(0).transform.parent = null;
            }

            explosionEffect.GetComponent<AudioSource>().transform.parent = null;
            // Lasts for the effect's Length property plus its sound clip's length.
            Destroy(explosionEffect.gameObject,
                explosionEffect.GetFloat("Length") + explosionEffect.GetComponent<AudioSource>().clip.length);
        }

        if (preburnerEffect != null)
        {
            preburnerEffect.transform.parent = null;
            preburnerEffect.Stop();
            if (explosionEffect != null)
            {
                // Also schedules the explosion object for removal after 30 s.
                Destroy(explosionEffect.gameObject, 30);
            }
        }

        if (flash != null)
        {
            flash.transform.parent = null;
            Destroy(flash.gameObject, lightLast);
        }
        
        // Shells with a fuse are hidden now and handed to GameManager's DestroyAfterTime
        // coroutine; pellets without one are destroyed at once.
        if (fuse != null)
        {
            GameManager.gameManager.StartCoroutine("DestroyAfterTime", gameObject);
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
        
    }
}
