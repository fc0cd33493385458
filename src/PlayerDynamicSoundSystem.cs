using UnityEngine;

public class PlayerDynamicSoundSystem : MonoBehaviour
{
    [SerializeField] private AudioReverbFilter reverbFilter;
    [SerializeField] private AudioHighPassFilter highPassFilter;

    /// <summary>
    /// The filters are shared by this player, so each call overwrites the settings left by the
    /// previous firework.
    /// </summary>
    public void CalculateSound(float median, GameObject obj)
    {
        //Calculate last second paramaters for reverb feel
        if(median / 15000 >= 0.1)
        {
            reverbFilter.decayHFRatio = Mathf.Clamp(median / 20000, 0.1f, 0.5f);
            reverbFilter.reflectionsLevel = median / -10f;
        }
        else
        {
            // For example, a median of 50 gives a ratio of 0.25 and reflections of 20.
            reverbFilter.decayHFRatio = Mathf.Clamp(median / 200, 0.1f, 0.5f);
            reverbFilter.reflectionsLevel = 1000 / median;
        }

        //Calculate speed and decay
        reverbFilter.decayTime = median / 100;

        //Calculate distance
        float distance = Vector3.Distance(this.transform.position, obj.transform.position);
        // Distances under 80 stay at the 10 Hz floor.
        highPassFilter.cutoffFrequency = Mathf.Clamp(distance / 8, 10, 22000);
    }
}
