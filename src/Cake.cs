/*
 * Runs a networked multi-shot firework cake. Ignite sends an RPC to all clients, and each client
 * burns the fuse for a random time and then runs Shoot. Shoot spawns the pellets, smoke and mines
 * locally, one shot at a time, with a timed gap after each. After the last gap, a buffered RPC
 * marks the cake done. FireNoDelay, also buffered, zeroes the fuse range so that a later ignition
 * fires at once.
 */
using Photon.Pun;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sets the gap after one shot, which is a random value in time ± timeVariety seconds. For example,
/// 0.5 and 0.1 give a gap of 0.4 to 0.6 s.
/// </summary>
[System.Serializable]
public class ShotTime
{
    public float time;
    public float timeVariety;
}

public class Cake : MonoBehaviourPun
{
    [SerializeField] private GameObject top;
    [SerializeField] private float minFuseTime, maxFuseTime;
    [SerializeField] private Fuse fuse, secondaryFuse;
    [SerializeField] private Pellet[] shots;
    [SerializeField] private ShotTime[] shotTimes;
    [SerializeField] private Transform[] shotPositions;
    [SerializeField] private AudioSource[] launchSounds;
    [SerializeField] private GameObject[] mines;
    [SerializeField] private GameObject launchSmoke;
    [SerializeField] private float launchForce;
    /// <summary>
    /// IgniteRPC and SetCakeDoneRPC set this on every client, and Ignite checks it so that a lit or
    /// finished cake sends no second RPC.
    /// </summary>
    private bool _isLit;

    public void FireNoDelay()
    {
        // The RPC is buffered, so clients that join later also get the zero fuse times.
        photonView.RPC(nameof(FireNoDelayRPC), RpcTarget.AllBuffered);
    }
    [PunRPC]
    public void FireNoDelayRPC()
    {
        minFuseTime = 0;
        maxFuseTime = 0;
    }

    public IEnumerator Shoot(bool backwards)
    {
        int i = 0;

        if (backwards)
        {
            i = shots.Length;
        }

        top.SetActive(false);

        #region ----- Regular Method -----

        i = 0;
        // shots, shotPositions, shotTimes and launchSounds are all read with the same index, so
        // each must hold at least shots.Length entries.
        while (i < shots.Length)
        {
            GetComponent<Rigidbody>().AddForce(-transform.up * launchForce);
            StartCoroutine(nameof(PlayLaunchSound), i);

            GameObject smoke = Instantiate(launchSmoke, shotPositions[i].transform.position, shotPositions[i].transform.rotation);
            Destroy(smoke, 30);
            if (mines.Length > 0 && mines[i] != null)
            {
                GameObject mine = Instantiate(mines[i], shotPositions[i].transform.position, shotPositions[i].transform.rotation);
                Destroy(mine, 15);
            }
            // This uses plain Instantiate, so each client spawns its own pellets from its own run
            // of Shoot, and the random push differs per client.
            Pellet g = Instantiate(shots[i], shotPositions[i].transform.position, shotPositions[i].transform.rotation);
            g.IgnitePellet();
            g.GetComponent<Rigidbody>().AddForce(shotPositions[i].up * g.LaunchPower);
            g.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(150, -150), Random.Range(150, -150), Random.Range(150, -150)));

            yield return new WaitForSeconds(Random.Range(shotTimes[i].time - shotTimes[i].timeVariety, shotTimes[i].time + shotTimes[i].timeVariety));
            // Runs after the last shot's gap. The RPC is buffered so that late joiners see the
            // cake as finished, with its top hidden.
            if (i == shots.Length - 1)
            {
                photonView.RPC(nameof(SetCakeDoneRPC), RpcTarget.AllBuffered);
            }

            i++;
        }
        #endregion


    }

    private IEnumerator PlayLaunchSound(int i)
    {
        float distance = Vector3.Distance(transform.position, GameManager.gameManager.LocalPlayer.transform.position);

        // The sound is delayed by the distance to the local player divided by 450, so 900 units
        // gives 2 s.
        yield return new WaitForSeconds(distance / 450);
        launchSounds[i].PlayOneShot(launchSounds[i].clip);
        launchSounds[i].pitch = Random.Range(0.8f, 1.2f);
    }

    public void Ignite()
    {
        if (!_isLit)
        {
            photonView.RPC(nameof(IgniteRPC), RpcTarget.All);
        }
    }
    [PunRPC]
    private IEnumerator IgniteRPC()
    {
        // IgniteRPC returns IEnumerator, so PUN runs it as a coroutine on each client.
        _isLit = true;

        float fuseTime = Random.Range(minFuseTime, maxFuseTime);
        fuse.LightFuse(fuseTime);
        yield return new WaitForSeconds(fuseTime);
        StartCoroutine(nameof(Shoot), false);
    }

    [PunRPC]
    private void SetCakeDoneRPC()
    {
        _isLit = true;
        top.SetActive(false);
    }
}
