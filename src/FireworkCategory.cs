/*
 * Animates a category tile on hover and opens its menu on click. Hovering slides the line to local
 * (-125, -125) and grows the background to 110% of the scale saved in Start, over half a second.
 * Unhovering slides the line to (125, 125) and tweens the background back to the saved scale.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

public class FireworkCategory : MonoBehaviour
{
    [SerializeField] private GameObject line;
    [SerializeField] private Image background;
    [SerializeField] private GameObject menuToOpen;
    [SerializeField] private Vector3 orgScale;

    void Start()
    {
        orgScale = background.transform.localScale;
    }

    public void UI_OnHover()
    {
        LeanTween.moveLocal(line, new Vector2(-125, -125), 0.5f);
        // The tween starts from the current scale rather than from orgScale, so moving off
        // mid-animation carries on from wherever the scale has reached.
        LeanTween.value(gameObject, background.transform.localScale, orgScale * 1.1f, 0.5f).setOnUpdate((Vector3 val) => {
            background.transform.localScale = val;
        });
        
    }

    public void UI_OnUnhover()
    {
        LeanTween.moveLocal(line, new Vector2(125, 125), 0.5f);
        LeanTween.value(gameObject, background.transform.localScale, orgScale, 0.5f).setOnUpdate((Vector3 val) => {
            background.transform.localScale = val;
        });
    }

    public void UI_OnClick()
    {
        // Every menu is hidden first so that only menuToOpen ends up active, even when menuToOpen
        // is itself in this list.
        foreach (GameObject menu in GameManager.gameManager.SpawnMenuHandler.Menus)
        {
            menu.SetActive(false);
        }
        menuToOpen.SetActive(true);
    }
}
