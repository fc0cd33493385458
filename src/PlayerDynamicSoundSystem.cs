using UnityEngine;

public class PlayerDynamicSoundSystem : MonoBehaviour
{
    [SerializeField] private AudioReverbFilter reverbFilter;
    [SerializeField] private AudioHighPassFilter highPassFilter;

    /// <summary>
    /// The filters are shared by this player, so each call overwrites the settings left by the
    /// previous firework.
    /// </summary>
    public void CalculateSound(float mean, GameObject obj)
    {
        //Calculate last second paramaters for reverb feel
        if(mean / 15000 >= 0.1)
        {
            reverbFilter.decayHFRatio = Mathf.Clamp(mean / 20000, 0.1f, 0.5f);
            reverbFilter.reflectionsLevel = mean / -10f;
        }
        else
        {
            // For example, a mean of 50 gives a ratio of 0.25 and reflections of 20.
            reverbFilter.decayHFRatio = Mathf.Clamp(mean / 200, 0.1f, 0.5f);
            reverbFilter.reflectionsLevel = 1000 / mean;
        }

        //Calculate speed and decay
        reverbFilter.decayTime = mean / 100;

        //Calculate distance
        float distance = Vector3.Distance(this.transform.position, obj.transform.position);
        // Distances under 80 stay at the 10 Hz floor.
        highPassFilter.cutoffFrequency = Mathf.Clamp(distance / 8, 10, 22000);
    }
}
