/*
 * Mouse look for a first-person player: vertical mouse movement pitches this transform and
 * horizontal movement yaws playerBody. The scale is mouseSensitivity times frame time, and other
 * scripts can change the sensitivity.
 */
using UnityEngine;

public class LookWithMouse : MonoBehaviour
{
    public float mouseSensitivity = 100f;
    public Transform playerBody;

    private float xRotation = 0f;

    [SerializeField] private bool isLocked = false;

    void Start()
    {
        if (isLocked)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    public void ChangeMouseSensitivity(float sens)
    {
        mouseSensitivity = sens;
    }

    void Update()
    {
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        // Subtracting makes upward mouse motion tilt the view up. The clamp stops the pitch from
        // passing straight up or down.
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);

        playerBody.Rotate(Vector3.up * mouseX);
    }
}
