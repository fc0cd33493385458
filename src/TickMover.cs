using UnityEngine;
using Photon.Pun.Simple;

// Spins the object on every net tick and shows the current frame id.

public class TickMover : MonoBehaviour, IOnPostSimulate
{
    Vector3 rotationPerTick;
    TextMesh tickText;
    void Awake()
    {
        NetMasterCallbacks.RegisterCallbackInterfaces(this, true);
        // One full turn per second, split across net ticks. With fixedDeltaTime 0.02 and
        // sendEveryXTick 3, each tick turns 21.6 degrees, at about 16.7 ticks per second.
        rotationPerTick = new Vector3(0, 0, 360 * (Time.fixedDeltaTime * TickEngineSettings.sendEveryXTick)); //rotate 360 over a second, amortized to the net tick rate.
        tickText = GetComponentInChildren<TextMesh>();
        if (!tickText)
            tickText = GetComponentInParent<TextMesh>();
        if (tickText)
            tickText.text = "";
    }

    private void OnDestroy()
    {
        // Unregister the callbacks registered in Awake so the destroyed object is no longer
        // called.
        NetMasterCallbacks.RegisterCallbackInterfaces(this, false, true);
    }

    public void OnPostSimulate(int frameId, int subFrameId, bool isNetTick)
    {
        // The rotation step is sized per net tick, so sub-ticks must not rotate.
        if (!isNetTick)
            return;

        transform.eulerAngles -= rotationPerTick;

        if (tickText)
            tickText.text = frameId.ToString();
    }
}
