/*
 * Shows a loading overlay with a background picked at random from funfacts. LeanTween animates a
 * fill bar from 0 to 1 over half a second, and then the overlay deactivates its own GameObject. It
 * runs from Start when loadingOnStart is set, and otherwise when another script calls
 * StartLoading.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FunFact
{
    public Sprite background;
}

public class LoadingScreen : MonoBehaviourPunCallbacks
{
    [SerializeField] 
    private Image background;

    [SerializeField] 
    private TextMeshProUGUI label;

    [SerializeField] 
    private FunFact[] funfacts;
    
    [SerializeField] 
    private Image loadingBar;

    [SerializeField] private bool loadingOnStart = false;

    private void Start()
    {
        if (loadingOnStart)
        {
            StartLoading();   
        }
    }

    public void StartLoading()
    {
        // The int overload of Random.Range excludes its maximum, so rand is an index from 0 to
        // Length-1 when funfacts is not empty.
        int rand = Random.Range(0, this.funfacts.Length);

        background.sprite = this.funfacts[rand].background;
        label.text = "Lol im a loading screen ._.";

        LeanTween.value(this.gameObject, 0, 1, .5f).setOnUpdate((val) =>
        {
            loadingBar.fillAmount = val;

            // The overlay hides itself only once the fill value reaches exactly 1.
            if (loadingBar.fillAmount == 1)
            {
                this.gameObject.SetActive(false);
            }
        });
    }
}
