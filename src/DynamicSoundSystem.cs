using System.Collections.Generic;
using UnityEngine;

public class DynamicSoundSystem : MonoBehaviour
{

    [Header("Debug Properties")]
    [SerializeField] List<float> raycastResults = new List<float>();

    /// <summary>
    /// Casts five rays from the object (no upward ray) and passes their average to the local
    /// player's sound filters. Requires GameManager.gameManager; without a local player there are
    /// no filters to set.
    /// </summary>
    public void PlaySound(GameObject obj)
    {
        if (GameManager.gameManager.LocalPlayer == null)
        {
            return;
        }

        Transform objectToCast = obj.transform;
        raycastResults.Clear();
        //Raycast all directions from the player to calculate the shape of the cave
        raycastResults.Add(Raycast(objectToCast, Vector3.forward));
        raycastResults.Add(Raycast(objectToCast, Vector3.right));
        raycastResults.Add(Raycast(objectToCast, -Vector3.right));
        raycastResults.Add(Raycast(objectToCast, Vector3.down));
        raycastResults.Add(Raycast(objectToCast, -Vector3.forward));

        //Calculate the mean, this will be used to calculate the size of the cave. Then call the sounds
        //Do this for every firework
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerMovement>().DSS.CalculateSound(CalculateMean(), obj);
    }

    /// <summary>
    /// The mean of the five rays PlaySound has just cast for this sound, so the count is never
    /// zero on that path.
    /// </summary>
    private float CalculateMean()
    {
        float mean = 0;
        foreach (float r in raycastResults)
        {
            mean += r;
        }
        mean /= raycastResults.Count;
        return mean;
    }

    private float Raycast(Transform position, Vector3 direction)
    {
        // No maximum distance, so the ray is unlimited. The distance is to the hit object's
        // transform origin, not to the hit point. A miss counts as 2000.
        if (Physics.Raycast(position.position, direction, out RaycastHit hit))
        {
            Vector3 p1 = position.position;
            Vector3 p2 = hit.transform.position;
            float distance = Vector3.Distance(p1, p2);

            return distance;
        }
        else
        {
            return 2000;
        }
    }
}
