/*
 * Shows a given string in the assigned TextMeshPro text.
 */
using TMPro;
using UnityEngine;

public class ConnectedFireworkSprite : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    public void SetText(string info)
    {
        text.text = info;
    }
}
