/*
 * Drives a networked firecracker from ignition to explosion. Ignite sends a buffered RPC, so every
 * client burns the fuse for a random time and then runs Explode. Explode can first play a
 * preburner stage as a particle system, a visual effect, or both. It then pushes nearby
 * rigidbodies, flashes, plays a sound delayed by distance, and removes the firecracker.
 * StopPreburner can cut the preburner short on its own timer while Explode's waits continue.
 */
using Photon.Pun;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.VFX;

public class Firecracker : MonoBehaviourPun
{
    private bool _isNoDelay;
    private bool _isIgnited;
    private bool _isDone;
    [Header("Main Properties")]
    [SerializeField] private float minFuseTime;
    [SerializeField] private float maxFuseTime;
    [SerializeField] private VisualEffect explosionParticle;
    [SerializeField] private AudioSource explosionSound;
    [SerializeField] private Light flash;
    [SerializeField] private Fuse fuse;
    [SerializeField] private float gramAmount;

    [Header("Preburner Properties")]
    [SerializeField] private ParticleSystem preburnerParticle;
    [SerializeField] private VisualEffect preburnerEffect;
    [SerializeField] private Light preburnerLight;
    [SerializeField] private AudioSource preburnerSound;
    [SerializeField] private VisualEffect preburnerSmoke;
    [SerializeField] private float preburnerDelay;
    [SerializeField] private float preburnerMinSmokeLast;
    [SerializeField] private float preburnerMaxSmokeLast;
    [SerializeField] private float minPreburnerTime;
    [SerializeField] private float maxPreburnerTime;
    [SerializeField] private float preburnerDuration;
    [SerializeField] private bool smokeTimeSameAsPreburner;

    /// <summary>
    /// These are public so that other code can change the fuse range, and IgniteRPC reads them at
    /// ignition.
    /// </summary>
    public float MinFuseTime { get { return minFuseTime; } set { minFuseTime = value; } }
    public float MaxFuseTime { get { return maxFuseTime; } set { maxFuseTime = value; } }

    /// <summary>
    /// Zeroes the range on this client only, without an RPC, so a later ignition here burns a zero
    /// fuse and explodes without waiting.
    /// </summary>
    public void FireNoDelay()
    {
        minFuseTime = 0;
        maxFuseTime = 0;
    }

    public void Ignite()
    {
        // Blocks repeat lighting on this client, and the buffered RPC still reaches clients that
        // join later.
        if (!_isIgnited)
        {
            photonView.RPC(nameof(IgniteRPC), RpcTarget.AllBuffered);
        }
    }
    [PunRPC]
    private IEnumerator IgniteRPC()
    {
        _isIgnited = true;


        if (!_isNoDelay)
        {
            // A range of 2 to 4 gives a fuse of 2 to 4 s, which the fuse shows and the coroutine
            // waits out before Explode.
            float fuseTime = UnityEngine.Random.Range(minFuseTime, maxFuseTime);
            fuse.LightFuse(fuseTime);
            yield return new WaitForSeconds(fuseTime);
            StartCoroutine(nameof(Explode));
        }
        else
            StartCoroutine(nameof(Explode));
    }

    public IEnumerator Explode()
    {
        // This is the particle-system preburner. It uses preburnerSound and preburnerSmoke without
        // null checks, so both must be assigned for this branch.
        if (preburnerParticle != null)
        {
            preburnerSound.Play();
            yield return new WaitForSeconds(preburnerDelay);

            // A non-zero preburnerDuration starts a separate timer that stops the preburner, while
            // the waits below still run in full.
            if (preburnerDuration != 0)
            {
                StartCoroutine(nameof(StopPreburner));
            }
            preburnerParticle.Play();
            preburnerSmoke.gameObject.SetActive(true);
            preburnerSmoke.Play();

            float smokeLastTime = 0;

            // When the smoke has its own timing, it is detached and stopped after its own random
            // time, so its remaining particles stay in the world.
            if (!smokeTimeSameAsPreburner)
            {
                smokeLastTime = UnityEngine.Random.Range(preburnerMinSmokeLast, preburnerMaxSmokeLast);

                yield return new WaitForSeconds(smokeLastTime);
                preburnerSmoke.transform.parent = null;

                preburnerSmoke.Stop();
            }

            float preTime = UnityEngine.Random.Range(minPreburnerTime, maxPreburnerTime);
            // The smoke wait counts toward the preburner time, so a preTime of 3 s and smoke of 1
            // s leave 2 s more.
            yield return new WaitForSeconds(preTime - smokeLastTime);

            preburnerParticle.Stop();
            preburnerParticle.transform.parent = null;
        }

        // This is the visual-effect preburner. It runs after the particle branch when both are
        // assigned, and its light and smoke are optional.
        if (preburnerEffect != null)
        {
            preburnerEffect.gameObject.SetActive(true);
            preburnerEffect.Stop();
            preburnerSound.Play();
            yield return new WaitForSeconds(preburnerDelay);

            if (preburnerLight != null)
            {
                preburnerLight.enabled = true;
                preburnerLight.GetComponent<LightFadeout>().StartLight();
            }

            if (preburnerDuration != 0)
            {
                StartCoroutine(nameof(StopPreburner));
            }

            preburnerEffect.Play();

            if (preburnerSmoke != null)
            {
                preburnerSmoke.gameObject.SetActive(true);
                preburnerSmoke.Play();
            }

            float smokeLastTime = 0;

            if (!smokeTimeSameAsPreburner)
            {
                if (preburnerSmoke != null)
                {
                    smokeLastTime = UnityEngine.Random.Range(preburnerMinSmokeLast, preburnerMaxSmokeLast);

                    yield return new WaitForSeconds(smokeLastTime);
                    preburnerSmoke.transform.parent = null;

                    preburnerSmoke.Stop();
                }
            }

            float preTime = UnityEngine.Random.Range(minPreburnerTime, maxPreburnerTime);
            yield return new WaitForSeconds(preTime - smokeLastTime);

            preburnerEffect.Stop();
            preburnerEffect.transform.parent = null;
        }
        if (preburnerEffect != null)
            Destroy(preburnerEffect.gameObject);

        explosionParticle.gameObject.SetActive(true);
        explosionParticle.Play();

        // Detached so that the explosion effect keeps playing after the firecracker is disabled or
        // destroyed.
        explosionParticle.transform.parent = null;

        // Both values scale with the charge, so 30 g gives a 2 m radius and a force of 1500.
        float range = gramAmount / 15; //15 g/m^2
        float force = gramAmount * 50;

        Collider[] colliders = Physics.OverlapSphere(transform.position, range);
        foreach (Collider c in colliders)
        {
            // A collider without its own Rigidbody pushes the Rigidbody on its root instead. The
            // force is applied once per collider found, and 0.01 adds a slight upward lift.
            if (c.GetComponent<Rigidbody>())
            {
                c.GetComponent<Rigidbody>().AddExplosionForce(force, transform.position, range, 0.01f);
            }
            else
            {
                if (c.transform.root.GetComponent<Rigidbody>())
                {
                    c.transform.root.GetComponent<Rigidbody>().AddExplosionForce(force, transform.position, range, 0.01f);
                }
            }
        }

        flash.enabled = true;
        flash.GetComponent<LightFadeout>().StartLight();


        GameObject localPlayer = GameManager.gameManager.LocalPlayer;
        float distance = localPlayer != null ? Vector3.Distance(transform.position, localPlayer.transform.position) : 0;

        // Sound is delayed by distance / 450, like the launch sounds, and not at all without a local
        // player.
        yield return new WaitForSeconds(distance / 450);
        explosionSound.maxDistance *= 6;
        explosionSound.Play();

        if (GameManager.gameManager.DSS != null)
        {
            GameManager.gameManager.DSS.PlaySound(explosionSound.gameObject);
        }

        // Online, the object is handed to GameManager's DestroyAfterTime coroutine and
        // deactivated. Offline, it is destroyed at once.
        if (!PhotonNetwork.OfflineMode)
        {
            GameManager.gameManager.StartCoroutine(nameof(GameManager.gameManager.DestroyAfterTime), gameObject);

            gameObject.SetActive(false);
        }
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Waits preburnerDuration, then stops whichever preburner parts exist, without changing the
    /// explosion timing.
    /// </summary>
    private IEnumerator StopPreburner()
    {
        yield return new WaitForSeconds(preburnerDuration);
        if (preburnerParticle != null)
        {
            preburnerParticle.Stop();
        }
        if (preburnerEffect != null)
        {
            preburnerEffect.Stop();
        }
    }
}
