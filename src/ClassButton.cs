/*
 * Switches a button's background between two colours set in the inspector: the selected colour on
 * click and the normal colour on unclick.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ClassButton : MonoBehaviour
{
    [SerializeField] private Image buttonBackground;
    [SerializeField] private bool isCurrentlySelected;

    [SerializeField] private Color normalColor;
    [SerializeField] private Color selectedColor;

    public void UI_OnClick()
    {
        buttonBackground.color = selectedColor;
    }

    public void UI_OnUnclick()
    {
        buttonBackground.color = normalColor;
    }


}
