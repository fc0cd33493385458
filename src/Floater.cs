/*
 * A spawn-menu entry that holds a prefab, its firework type and class, an icon and a label.
 * SpawnMenuHandler fills it through SetVariables and filters it by class and label, and a click
 * passes this entry to GameManager.Spawn.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;
public class Floater : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI label;
    [SerializeField] private GameObject prefab;
    [SerializeField] private FireworkType fireworkType;
    [SerializeField] private FireworkClass fireworkClass;

    public GameObject Prefab { get { return prefab; } }
    public FireworkType FireworkType { get { return fireworkType; } }

    public FireworkClass FireworkClass { get { return fireworkClass;} }
    /// <summary>
    /// Reads straight from the text component, so name filtering sees whatever text SetVariables
    /// last wrote there.
    /// </summary>
    public string Label{ get { return label.text; } }

    public void SetVariables(GameObject _prefab, FireworkType _fireworkType, FireworkClass _fireworkClass, Sprite _icon, string _name)
    {

        prefab = _prefab;
        fireworkType = _fireworkType;
        fireworkClass = _fireworkClass;
        icon.sprite = _icon;
        label.text = _name;
    }

    public void UI_OnClick()
    {
        GameManager.gameManager.Spawn(this);
    }
}
