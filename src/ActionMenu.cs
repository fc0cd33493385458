/*
 * Shows the description of a hovered action and forwards the freeze and insert button presses to
 * the local player's PlayerInteraction component, which is looked up through GameManager on every
 * click.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ActionFunction
{
    public string name;
    public string description;
}
public class ActionMenu : MonoBehaviour
{
    [SerializeField]
    private ActionFunction[] actions;
    [SerializeField]
    private TextMeshProUGUI actionDescription;


    public void UI_HoverOverAction(int index)
    {
        // The index comes from the UI event and must be a valid position in actions, because no
        // bounds check is done here.
        actionDescription.text = actions[index].description;
    }


    public void UI_FreezeFunction()
    {
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().FreezeCurrentObject();
    }

    public void UI_InsertFunction()
    {
        GameManager.gameManager.LocalPlayer.GetComponent<PlayerInteraction>().InsertObject();
    }
}
