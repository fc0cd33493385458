/*
 * A launch tube for shells. Its trigger tracks the firecrackers inside and holds one Pellet.
 * Entering unfolds the shell's quickmatch, links the shell to this mortar and aligns it with the
 * tube; leaving undoes both. Ignite lights the shell on every client. When the shell's fuse is
 * done, its owner calls Launch, whose buffered RPC pushes the shell and the crackers upward on
 * every client.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class Mortar : MonoBehaviourPun
{
    /// <summary>
    /// Serialized so the inspector shows it; it grows and shrinks with trigger enter and exit.
    /// </summary>
    [SerializeField] private List<Firecracker> crackersInside = new List<Firecracker>(); 
    private Pellet _shellInside;

    [Header("Main Properties")] 
    [SerializeField] private AudioSource launchSound;
    [SerializeField] private ParticleSystem launchParticle;

    public void FireNoDelay()
    {
        if (_shellInside != null)
        {
            _shellInside.FireNoDelay();
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Firecracker>())
        {
            crackersInside.Add(other.GetComponent<Firecracker>());
        }
        
        if (!other.GetComponent<Pellet>())
        {
            return;
        }
        
        _shellInside = other.GetComponent<Pellet>();
        _shellInside.Mortar = this;
        _shellInside.ChangeQuickmatchState();
        // Aligning the shell with the tube makes the later push along transform.up point out of
        // the tube.
        _shellInside.transform.rotation = transform.rotation;
    }
    
    public void Ignite(int id)
    {
        // Sends the shell's view ID to every client, buffered, then asks the shell to ignite. Both
        // steps need a shell inside, as _shellInside is read directly.
        photonView.RPC("SetShellInsideRPC", RpcTarget.AllBuffered, _shellInside.GetComponent<PhotonView>().ViewID);
        _shellInside.IgnitePelletRPC();
    }

    [PunRPC]
    private void SetShellInsideRPC(int id)
    {
    }

    public void Launch()
    {
        photonView.RPC("LaunchRPC", RpcTarget.AllBuffered, _shellInside.GetComponent<PhotonView>().ViewID);
    }

    [PunRPC]
    private void LaunchRPC(int id)
    {
        // Each client acts only once its own copy of the shell is lit, that is, after the shell's
        // ignite RPC has reached it.
        if (_shellInside.IsLit)
        {
            foreach (var cracker in crackersInside)
            {
                // Crackers riding along get mass 0.08, a 0.4 to 1 s fuse and 1/20 of the shell's
                // force, for example 100 for a LaunchForce of 2000.
                cracker.GetComponent<Rigidbody>().mass = 0.08f;
                cracker.MinFuseTime = 0.4f;
                cracker.MaxFuseTime = 1f;
                cracker.Ignite();
                cracker.GetComponent<Rigidbody>().AddForce(transform.up * _shellInside.LaunchForce/20);
            }
            
            launchParticle.Play();
            var shellRigidbody = _shellInside.GetComponent<Rigidbody>();
            shellRigidbody.AddForce(transform.up * _shellInside.LaunchForce);
            // Clamps the current vertical speed to 0..LaunchForce, so a shell that is already
            // falling starts from rest; the added force takes effect in the next physics step.
            shellRigidbody.velocity = new Vector3(shellRigidbody.velocity.x,
                Mathf.Clamp(shellRigidbody.velocity.y, 0, _shellInside.LaunchForce), shellRigidbody.velocity.z);
            // Integer Range, so each axis gets a random scatter from -30 to 29.
            shellRigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-30, 30), UnityEngine.Random.Range(-30, 30),
                UnityEngine.Random.Range(-30, 30)));
            if (launchSound != null)
            {
                launchSound.Play();
            }
        }
    }
    
    public void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Firecracker>())
        {
            crackersInside.Remove(other.GetComponent<Firecracker>());
        }
        
        if (!other.GetComponent<Pellet>())
        {
            return;
        }
        // Undoes what OnTriggerEnter set on the leaving shell, and forgets it if it is the held one.
        var shell = other.GetComponent<Pellet>();
        shell.ChangeQuickmatchState();
        shell.Mortar = null;
        if (shell == _shellInside)
        {
            _shellInside = null;
        }
    }
}
