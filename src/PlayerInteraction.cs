/*
 * Handles the local player's key and mouse actions each frame. These open and close the
 * firing-system, controller, player, action, spawn and pause canvases; pick up, carry and drop
 * rigidbodies in front of the camera; insert a held rocket into a tube; and link fireworks to
 * firing-system modules. The otherMenuEnabled flag lets only one of these canvases be opened at a
 * time. Most of them also flip disablePickup, which gates the carry, zoom and Escape block at the
 * end of Update. Changes to networked objects go through AllBuffered RPCs keyed by PhotonView ID,
 * so every client, including late joiners, applies them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Photon.Pun;

public class PlayerInteraction : MonoBehaviourPun
{
    [SerializeField] private Transform playerCamera;
    /// <summary>
    /// Reach of every raycast in this class, measured from the camera along its forward direction.
    /// </summary>
    [SerializeField] private float raycastDistance;
    /// <summary>
    /// Lower bound for curDistance when the scroll wheel moves a carried object.
    /// </summary>
    [SerializeField] private float minDistance;
    /// <summary>
    /// Upper bound for curDistance when the scroll wheel moves a carried object.
    /// </summary>
    [SerializeField] private float maxDistance;
    /// <summary>
    /// Distance in front of the camera that a carried object is pulled toward.
    /// </summary>
    [SerializeField] private float curDistance = 1f;
    [SerializeField] private float rotationSensitivity;

    [SerializeField] public LookWithMouse playerLook;
    [SerializeField] public PlayerMovement playerMovement;

    [SerializeField] private Light flashlight;
    /// <summary>
    /// A rocket or pellet marked by InsertObject and waiting for a right click on a RocketTube. It
    /// stays in place in the world until then.
    /// </summary>
    private GameObject currentlyHoldingObject;

    /// <summary>
    /// disablePickup is toggled on each open and close of most menus, so it is true while one of
    /// them is open. otherMenuEnabled marks that some menu is open, which keeps the open branches
    /// of the other menus from running.
    /// </summary>
    private bool disablePickup = false, otherMenuEnabled = false;

    /// <summary>
    /// The transform being carried. It is only read while _canPickUp is false.
    /// </summary>
    private Transform _pickedUpObject;
    private RaycastHit _hit;
    /// <summary>
    /// False while an object is being carried; the next left click then drops it instead of picking
    /// something up.
    /// </summary>
    private bool _canPickUp = true;
    /// <summary>
    /// While true, a right click on a valid firework links it to the firing system's current module
    /// instead of doing nothing.
    /// </summary>
    private bool _isInConnectMode;

    private FiringSystemUI firingSystemUI;
    private FiringSystemControllerUI firingSystemControllerUI;

    // Start is called before the first frame update
    void Start()
    {
        // Caches the UI scripts on GameManager's canvases, so GameManager must already hold those
        // canvases when this runs.
        firingSystemUI = GameManager.gameManager.FiringSystem.GetComponent<FiringSystemUI>();
        firingSystemControllerUI = GameManager.gameManager.FiringSystemController.GetComponent<FiringSystemControllerUI>();
    }

    // Update is called once per frame
    void Update()
    {
        // E first closes an open firing-system or controller menu and returns. Only when neither
        // is open does it raycast to open one or to light what is hit.
        if (Input.GetKeyDown(KeyCode.E))
        {
            Canvas firingSystemMenu = GameManager.gameManager.FiringSystem;

            // Closing reverses the opening steps: pickup, look and movement come back and the
            // cursor locks again.
            if (otherMenuEnabled && firingSystemMenu.enabled == true)
            {
                disablePickup = !disablePickup;
                firingSystemMenu.enabled = !firingSystemMenu.enabled;

                playerLook.enabled = true;
                playerMovement.enabled = true;

                otherMenuEnabled = false;
                Cursor.lockState = CursorLockMode.Locked;
                return;
            }
            else
            {
                Canvas firingSystemControllerMenu = GameManager.gameManager.FiringSystemController;

                if (otherMenuEnabled && firingSystemControllerMenu.enabled == true)
                {
                    disablePickup = !disablePickup;
                    firingSystemControllerMenu.enabled = !firingSystemControllerMenu.enabled;

                    playerLook.enabled = true;
                    playerMovement.enabled = true;

                    otherMenuEnabled = false;
                    Cursor.lockState = CursorLockMode.Locked;

                    print("mode");
                    return;
                }
                else
                {
                    // The ray starts at the camera and follows its forward direction, so the
                    // target is whatever is centred in view within raycastDistance.
                    if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance))
                    {
                        if (_hit.transform.GetComponent<FiringSystem>())
                        {

                            if (!otherMenuEnabled && firingSystemMenu.enabled == false)
                            {
                                disablePickup = !disablePickup;
                                firingSystemMenu.enabled = !firingSystemMenu.enabled;

                                playerLook.enabled = false;
                                playerMovement.enabled = false;

                                otherMenuEnabled = true;
                                Cursor.lockState = CursorLockMode.None;

                                // Tells the menu which firing system it is editing; the menu is
                                // shared by every firing system.
                                firingSystemUI.SetFiringSystem(_hit.transform.GetComponent<FiringSystem>());
                            }
                            else
                            {
                                if (otherMenuEnabled && firingSystemMenu.enabled == true)
                                {
                                    disablePickup = !disablePickup;
                                    firingSystemMenu.enabled = !firingSystemMenu.enabled;

                                    playerLook.enabled = true;
                                    playerMovement.enabled = true;

                                    otherMenuEnabled = false;
                                    Cursor.lockState = CursorLockMode.Locked;
                                }
                            }
                        }
                        else
                            if (_hit.transform.GetComponent<FiringSystemController>())
                        {
                            if (!otherMenuEnabled && firingSystemControllerMenu.enabled == false)
                            {
                                disablePickup = !disablePickup;
                                firingSystemControllerMenu.enabled = !firingSystemControllerMenu.enabled;

                                playerLook.enabled = false;
                                playerMovement.enabled = false;

                                otherMenuEnabled = true;
                                Cursor.lockState = CursorLockMode.None;

                                // Tells the menu which controller it is editing; the menu is
                                // shared by every controller.
                                firingSystemControllerUI.SetFiringSystemController(_hit.transform.GetComponent<FiringSystemController>());
                            }
                            else
                            {
                                if (otherMenuEnabled && firingSystemControllerMenu.enabled == true)
                                {
                                    disablePickup = !disablePickup;
                                    firingSystemControllerMenu.enabled = !firingSystemControllerMenu.enabled;

                                    playerLook.enabled = true;
                                    playerMovement.enabled = true;

                                    otherMenuEnabled = false;
                                    Cursor.lockState = CursorLockMode.Locked;
                                }
                            }
                        }

                        // Runs for every raycast hit, including one that just opened a menu above.
                        GameManager.gameManager.CheckFirework.LightFirework(_hit.transform);
                    }
                }
            }
        }

        // A right click while holding a rocket and aiming at a RocketTube inserts it and returns,
        // so the connect-mode branch does not act on the same click.
        if (Input.GetMouseButtonDown(1))
        {
            if (currentlyHoldingObject != null)
            {
                if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance) && _hit.transform.GetComponent<RocketTube>())
                {
                    _hit.transform.GetComponent<RocketTube>().InsertRocket(currentlyHoldingObject);
                    currentlyHoldingObject = null;

                    GameManager.gameManager.IsHoldingFireworkIcon.gameObject.SetActive(false);
                    return;
                }
            }

            if (_isInConnectMode)
            {
                // In connect mode the link is sent as three ints: the firing system's ViewID, the
                // module index chosen in the UI, and the target's ViewID. Each client resolves
                // them in AssignFirework.
                if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance)
                    && GameManager.gameManager.CheckFirework.CheckObject(_hit.transform))
                {
                    photonView.RPC("AssignFirework", RpcTarget.AllBuffered,
                        this.firingSystemUI.ConnectedFiringSystem.GetComponent<PhotonView>().ViewID,
                        this.firingSystemUI.CurModule, _hit.transform.GetComponent<PhotonView>().ViewID);

                    // Refreshes the fireworks shown for the module after the local AssignFirework
                    // call has run.
                    this.firingSystemUI.DisplayCurrentFireworks();
                }
            }
        }

        // T toggles the player menu. Unlike the E menus, it turns off only the look and leaves
        // movement on.
        if (Input.GetKeyDown(KeyCode.T))
        {
            Canvas Menu = GameManager.gameManager.PlayerMenu;

            if (!otherMenuEnabled && Menu.enabled == false)
            {
                disablePickup = !disablePickup;
                Menu.enabled = !Menu.enabled;
                playerLook.enabled = false;

                otherMenuEnabled = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                if (otherMenuEnabled && Menu.enabled == true)
                {
                    disablePickup = !disablePickup;
                    Menu.enabled = !Menu.enabled;
                    playerLook.enabled = true;

                    otherMenuEnabled = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }

        // Tab toggles the action menu. Opening it also drops whatever is carried and toggles
        // kinematic on the body in view.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Canvas Menu = GameManager.gameManager.ActionMenu;

            if (!otherMenuEnabled && Menu.enabled == false)
            {
                Menu.enabled = !Menu.enabled;

                otherMenuEnabled = true;
                // FreezeCurrentObject raycasts again and toggles isKinematic on the aimed
                // rigidbody for every client. Nothing happens if no rigidbody is in view.
                FreezeCurrentObject();
                // If something is carried, its rotation freeze is lifted before the reference is
                // cleared. Otherwise it would stay rotation-locked with nothing left to release
                // it.
                if (!_canPickUp)
                {
                    _canPickUp = true;
                    _pickedUpObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                }
                _pickedUpObject = null;
                disablePickup = !disablePickup;
                playerLook.enabled = false;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                if (otherMenuEnabled && Menu.enabled == true)
                {
                    Menu.enabled = !Menu.enabled;

                    otherMenuEnabled = false;
                    _pickedUpObject = null;
                    // Closing toggles kinematic on the aimed body again. Opening and closing while
                    // aiming at the same body leaves it as it started.
                    FreezeCurrentObject();
                    disablePickup = !disablePickup;
                    playerLook.enabled = true;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Clears the UI selection before the spawn menu is toggled.
            EventSystem.current.firstSelectedGameObject = null;
            EventSystem.current.SetSelectedGameObject(null);

            Canvas Menu = GameManager.gameManager.SpawnMenuHandler.MainCanvas;

            if (!otherMenuEnabled && Menu.enabled == false)
            {
                disablePickup = !disablePickup;
                Menu.enabled = !Menu.enabled;

                otherMenuEnabled = true;
                playerLook.enabled = false;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                if (otherMenuEnabled && Menu.enabled == true)
                {
                    disablePickup = !disablePickup;
                    Menu.enabled = !Menu.enabled;

                    otherMenuEnabled = false;
                    playerLook.enabled = true;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }

        // This block runs only while no menu that flips disablePickup is open. The pause menu does
        // not flip it, so Escape can still close that menu here.
        if (!disablePickup)
        {
            if (Input.GetKeyDown(KeyCode.X))
            {
                Camera playerCam = playerCamera.GetComponent<Camera>();

                // Holding X narrows the field of view from 60 to 10 over 0.2 seconds, and
                // releasing X widens it back. Both tweens are bound to this gameObject.
                LeanTween.value(this.gameObject, 60, 10, 0.2f).setOnUpdate((float val) =>
                {
                    playerCam.fieldOfView = val;
                });
            }

            if (Input.GetKeyUp(KeyCode.X))
            {
                Camera playerCam = playerCamera.GetComponent<Camera>();

                LeanTween.value(this.gameObject, 10, 60, 0.2f).setOnUpdate((float val) =>
                {
                    playerCam.fieldOfView = val;
                });
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // In connect mode Escape only leaves that mode and does not open the pause menu.
                // Because the flag is true, OnConnectFireworksMode toggles it off.
                if (_isInConnectMode)
                {
                    this.firingSystemUI.DeleteDisplayedFireworks();
                    this.OnConnectFireworksMode();
                    Cursor.lockState = CursorLockMode.Locked;
                    return;
                }
                else
                {
                    Canvas pauseMenu = GameManager.gameManager.PauseMenu;

                    if (!otherMenuEnabled && pauseMenu.enabled == false)
                    {
                        pauseMenu.enabled = !pauseMenu.enabled;

                        otherMenuEnabled = true;
                        playerLook.enabled = false;
                        Cursor.lockState = CursorLockMode.None;
                    }
                    else
                    {
                        if (otherMenuEnabled && pauseMenu.enabled == true)
                        {
                            pauseMenu.enabled = !pauseMenu.enabled;

                            otherMenuEnabled = false;
                            playerLook.enabled = true;
                            Cursor.lockState = CursorLockMode.Locked;
                        }
                    }
                }
            }

            // A carried firework that went off is gone, so there is nothing left to hold.
            if (!_canPickUp && _pickedUpObject == null)
            {
                _canPickUp = true;
            }

            // A left click either grabs the aimed rigidbody or, if something is already carried,
            // drops it.
            if (Input.GetMouseButtonDown(0))
            {
                if (_canPickUp)
                {
                    if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance) && _hit.transform.GetComponent<Rigidbody>())
                    {
                        // A jointed object is detached and unparented on every client first, so it
                        // can move freely while carried.
                        if (_hit.transform.GetComponent<FixedJoint>())
                        {
                            photonView.RPC("RemoveFixedJoint", RpcTarget.AllBuffered, _hit.transform.GetComponent<PhotonView>().ViewID);
                        }

                        _canPickUp = false;
                        _pickedUpObject = _hit.transform;
                        Rigidbody rb = _pickedUpObject.GetComponent<Rigidbody>();
                        // Motion is zeroed so the carry velocity set each frame starts from rest.
                        rb.velocity = Vector3.zero;
                        rb.angularVelocity = Vector3.zero;
                        // Ownership is requested so this client's velocity changes are the ones
                        // synced. Rotation is frozen so the object does not tumble while carried.
                        _pickedUpObject.GetComponent<PhotonView>().RequestOwnership();
                        rb.constraints = RigidbodyConstraints.FreezeRotation;
                    }
                }
                else
                {
                    // Dropping restores the constraints. _pickedUpObject keeps its value, but it
                    // is ignored while _canPickUp is true and the next pickup overwrites it.
                    _canPickUp = true;
                    _pickedUpObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                }
            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance)
                    && _hit.transform.GetComponent<FirecrackerPack>())
                {
                    _hit.transform.GetComponent<FirecrackerPack>().EmptyPack();
                }
            }

            if (Input.GetKeyDown(KeyCode.F))
            {
                flashlight.enabled = !flashlight.enabled;
            }

            // C destroys every active VisualEffect component not tagged NoDestroy. Destroy is
            // given the component, so the GameObjects themselves stay.
            if (Input.GetKeyDown(KeyCode.C))
            {
                UnityEngine.VFX.VisualEffect[] allVFX;

                // Retrieve all Visual Effect objects in a scene
                allVFX = FindObjectsOfType<UnityEngine.VFX.VisualEffect>();

                foreach (UnityEngine.VFX.VisualEffect vfx in allVFX)
                {
                    if (vfx.isActiveAndEnabled && !vfx.CompareTag("NoDestroy"))
                    {
                        Destroy(vfx);
                    }
                }
            }

            // This runs while carrying. For example, with curDistance 1.25 and maxDistance 1.5,
            // one scroll up gives 1.5 and a second one stays at 1.5.
            if (!_canPickUp)
            {
                // read the mouse wheel and change curDistance before the clamp
                if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                {
                    curDistance += 0.25f;
                    curDistance = Mathf.Clamp(curDistance, minDistance, maxDistance);
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    curDistance -= 0.25f;
                    curDistance = Mathf.Clamp(curDistance, minDistance, maxDistance);
                }

                // While R is held, the mouse spins the object about the camera's up and right
                // axes. For example, a mouse delta of 1 with rotationSensitivity 1 at 0.016 s per
                // frame gives 0.01745 × 100 × 0.016 ≈ 0.028 degrees that frame. Angular velocity
                // is zeroed so physics does not add its own spin.
                if (Input.GetKey(KeyCode.R))
                {
                    _pickedUpObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

                    float mouseX = Input.GetAxis("Mouse X") * rotationSensitivity;
                    float mouseY = Input.GetAxis("Mouse Y") * rotationSensitivity;

                    _pickedUpObject.transform.Rotate(playerCamera.up, -Mathf.Deg2Rad * mouseX * 100 * Time.deltaTime, Space.World);
                    _pickedUpObject.transform.Rotate(playerCamera.right, Mathf.Deg2Rad * mouseY * 100 * Time.deltaTime, Space.World);
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    // Look is off while R is down, so the same mouse motion does not also turn the
                    // camera.
                    playerCamera.GetComponent<LookWithMouse>().enabled = false;
                }

                if (Input.GetKeyUp(KeyCode.R))
                {
                    playerCamera.GetComponent<LookWithMouse>().enabled = true;
                }



                // calculate holdPos
                Ray ray = playerCamera.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
                Vector3 holdPos = playerCamera.position + ray.direction * curDistance;

                // The velocity is ten times the gap to the hold point, so the pull weakens as the
                // object closes in. For example, an object 0.5 m away moves at 5 m/s.
                _pickedUpObject.GetComponent<Rigidbody>().velocity = (holdPos - _pickedUpObject.position) * 10;
            }
        }
    }

    [PunRPC]
    private void AssignFirework(int id, int curModule, int f)
    {
        // Both objects are looked up by ViewID on each receiving client, since GameObject
        // references cannot be sent over RPC.
        GameObject firework = PhotonView.Find(f).gameObject;
        FiringSystem fs = PhotonView.Find(id).GetComponent<FiringSystem>();

        bool isConnectedFirework = false;

        // Compares ViewIDs across every module's connectedFireworks. The flag ends true if the
        // firework is linked to any module.
        foreach(Module module in fs.getModules())
        {
            foreach(GameObject firew in module.connectedFireworks)
            {
                if(firew.GetComponent<PhotonView>().ViewID != firework.GetComponent<PhotonView>().ViewID)
                {
                    if (isConnectedFirework == false)
                    {
                        isConnectedFirework = false;
                    }
                }
                else
                {
                    if (!isConnectedFirework)
                    {
                        isConnectedFirework = true;
                    }
                }
            }
        }

        print(isConnectedFirework);

        // This works as a toggle. A linked firework is removed from every module, and an unlinked
        // one is added to the module the sender chose. Aiming at the same firework twice therefore
        // links it and then unlinks it.
        if (isConnectedFirework)
        {
            for(int i=0;i < fs.getModules().Length;i++)
            {
                fs.getModuleByIndex(i).RemoveFirework(firework);
            }
        }
        else
        {
            fs.getModuleByIndex(curModule).AddFirework(firework);
        }
    }

    /// <summary>
    /// Acts on whatever rigidbody is in view, not on _pickedUpObject. It does nothing if the ray
    /// misses or the hit has no Rigidbody.
    /// </summary>
    public void FreezeCurrentObject()
    {
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance)
            && _hit.transform.GetComponent<Rigidbody>())
        {
            photonView.RPC("FreezeCurrentObjectRPC", RpcTarget.AllBuffered, _hit.transform.GetComponent<PhotonView>().ViewID);
        }
    }

    [PunRPC]
    private void RemoveFixedJoint(int id)
    {
        GameObject target = PhotonView.Find(id).gameObject;

        // Removing the joint and clearing the parent lets the object move on its own once it is
        // grabbed.
        Destroy(target.GetComponent<FixedJoint>());

        target.transform.parent = null;
    }

    [PunRPC]
    private void FreezeCurrentObjectRPC(int id)
    {
        GameObject target = PhotonView.Find(id).gameObject;

        // This is a toggle, so two calls on the same object restore its original state.
        target.GetComponent<Rigidbody>().isKinematic = !target.GetComponent<Rigidbody>().isKinematic;
    }

    /// <summary>
    /// Marks an aimed rocket or pellet as held and shows the holding icon. It is ignored while
    /// something is already held; the right-click branch in Update completes the insert.
    /// </summary>
    public void InsertObject()
    {
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out _hit, raycastDistance))
        {
            if (_hit.transform.GetComponent<Rocket>() || _hit.transform.GetComponent<Pellet>())
            {
                if (currentlyHoldingObject == null)
                {
                    currentlyHoldingObject = _hit.transform.gameObject;
                    GameManager.gameManager.IsHoldingFireworkIcon.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Flips connect mode and shows the on-screen message only while the mode is on.
    /// </summary>
    public void OnConnectFireworksMode()
    {
        _isInConnectMode = !_isInConnectMode;

        if(_isInConnectMode)
        {
            GameManager.gameManager.ConnectingFireworksMessage.SetActive(true);
        }
        else
        {
            GameManager.gameManager.ConnectingFireworksMessage.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the pause menu as a second Esc does (for its Back to game button): look and the other
    /// menus work again.
    /// </summary>
    public void ClosePauseMenu()
    {
        GameManager.gameManager.PauseMenu.enabled = false;
        GameManager.gameManager.CloseEscapeMenu();

        otherMenuEnabled = false;
        playerLook.enabled = true;
        Cursor.lockState = CursorLockMode.Locked;
        // Also hides the cursor, which the Escape close path in Update does not do.
        Cursor.visible = false;
    }

    /// <summary>
    /// Unlike OnConnectFireworksMode, this always leaves connect mode off, and calling it when the
    /// mode is already off changes nothing.
    /// </summary>
    public void DisableConnectFireworksMode()
    {
        _isInConnectMode = false;
        GameManager.gameManager.ConnectingFireworksMessage.SetActive(false);
    }
}
