/*
 * First-person movement on a CharacterController, covering walking and sprinting, jumping under a
 * custom gravity, a noclip toggle on V, and footstep sounds chosen by the floor's layer. Update
 * reads input once per frame and sets the Animator's X and Y floats. It then moves either along
 * the player's own axes with gravity or, in noclip, along the camera's axes with no gravity and no
 * ground check. Footsteps are throttled by canFootstepPlay, which a coroutine clears and then
 * restores after curFootstepInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum FloorType
{
    Tile,
    Grass
}

/// <summary>
/// Pairs a floor type with a clip that may play on it. Several entries can share a floor type, and
/// one of them is picked at random.
/// </summary>
[System.Serializable]
public class Footstep
{
    public FloorType floorType;
    public AudioClip sound;
}

public class PlayerMovement : MonoBehaviour
{

    [SerializeField] 
    private CharacterController controller;


    [SerializeField]
    private PlayerDynamicSoundSystem dss;
    
    [SerializeField]
    private Animator anim;
    
    [SerializeField]
    public float curSpeed;
    [SerializeField]
    public float walkSpeed = 7;
    [SerializeField]
    public float sprintSpeed = 13;
    [SerializeField]
    public float gravity = -10;
    [SerializeField]
    public float jumpHeight = 2;
    [SerializeField]
    private Transform groundCheck;
    [SerializeField]
    private float groundDistance = 0.05f;
    [SerializeField]
    private LayerMask groundMask;

    [SerializeField] private Transform cam;
    [SerializeField] private AudioSource footstepSource;
    [SerializeField] private Footstep[] footsteps;
    /// <summary>
    /// The current wait between footsteps, switched between the walk and run values by Shift.
    /// </summary>
    [SerializeField] private float curFootstepInterval = 0.5f;
    [SerializeField] public float walkFootstepInterval = 0.5f;

    [SerializeField] public float runFootstepInterval = 0.25f;
 
    [SerializeField] private bool canFootstepPlay = true;
    
    private bool _isNoclip = false;
 
    /// <summary>
    /// Only velocity.y is changed. It carries gravity over from frame to frame and is applied in a
    /// Move call separate from the horizontal input.
    /// </summary>
    Vector3 velocity;

    bool isGrounded;

    public PlayerDynamicSoundSystem DSS { get { return dss; } }

    public Transform Camera{ get { return cam; } }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.V))
        {
            _isNoclip = !_isNoclip;
        }

        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");
        bool jumpPressed = Input.GetButtonDown("Jump");
        anim.SetFloat("X", x);
        anim.SetFloat("Y", z);

        if(!_isNoclip)
        {
            isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

            // Holding a small negative speed while grounded keeps the controller pressed to the
            // floor, instead of letting the fall speed grow every frame.
            if (isGrounded && velocity.y < 0)
            {
                velocity.y = -2f;
            }

            Vector3 move = transform.right * x + transform.forward * z;

            controller.Move(move * curSpeed * Time.deltaTime);

            if (jumpPressed && isGrounded)
            {
                // Jump speed follows v = sqrt(-2gh). With jumpHeight 2 and gravity -10, that is
                // sqrt(40), about 6.32 units per second.
                velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
            }


            velocity.y += gravity * Time.deltaTime;


            controller.Move(velocity * Time.deltaTime);
        } else
        {
            // Noclip moves along the camera's facing, so looking up flies upward. isGrounded and
            // velocity keep their last values.
            Vector3 move = cam.right * x + cam.forward * z;

            controller.Move(move * curSpeed * Time.deltaTime);
        }

       

        // Speed changes only on the frame Shift is pressed or released, so curSpeed keeps its
        // serialized value until the first press.
        if (Input.GetKeyDown(KeyCode.LeftShift) == true)
        {
            curSpeed = sprintSpeed;
            curFootstepInterval = runFootstepInterval;
        } else if(Input.GetKeyUp(KeyCode.LeftShift) == true)
        {
            curSpeed = walkSpeed;
            curFootstepInterval = walkFootstepInterval;
        }

        // A new footstep starts only when there is input, the player is grounded and the previous
        // step's wait has ended.
        if(x != 0 || z != 0)
        {
            if(isGrounded)
            {
                if(canFootstepPlay)
                {
                    canFootstepPlay = false;
                    // Starting the coroutine by name needs this string to match the StartFootsteps
                    // method.
                    StartCoroutine("StartFootsteps");
                }
            }
        }
        
    }

    IEnumerator StartFootsteps()
    {
        PlayFootstep();
        // The interval is read when the step starts, so a Shift change takes effect from the next
        // step.
        yield return new WaitForSeconds(curFootstepInterval);
        canFootstepPlay = true;
    }

    void PlayFootstep()
    {
        List<AudioClip> clips = new List<AudioClip>();
        foreach (var footstep in footsteps)
        {
            // The same 0.5-unit downward ray from groundCheck is cast once per footstep entry.
            // Layer 11 selects Tile clips and layer 10 selects Grass clips; other layers, or no
            // hit, add nothing.
            if(Physics.Raycast(groundCheck.transform.position, -groundCheck.transform.up, out RaycastHit hit, 0.5f))
            {
                    if (hit.transform.gameObject.layer == 11)
                    {
                        if (footstep.floorType == FloorType.Tile)
                        {
                            clips.Add(footstep.sound);
                        }
                    } else if (hit.transform.gameObject.layer == 10)
                    {
                        if(footstep.floorType == FloorType.Grass)
                        {
                            clips.Add(footstep.sound);
                        }
                    }
            }
        }

        // No clip plays when nothing matched. Otherwise one matching clip is picked at random,
        // with Random.Range's upper bound excluded.
        if(clips.Count > 0)
        {
            int rand = Random.Range(0, clips.Count);
            footstepSource.PlayOneShot(clips[rand]);
        }
    }
}
