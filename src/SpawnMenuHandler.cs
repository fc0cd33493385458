/*
 * Builds and filters the firework spawn menu. FireworkType decides which content panel an entry
 * goes into, and FireworkClass is what the class filter compares. At Start, each
 * FloaterInstantiated set in the inspector becomes a Floater under the panel for its type and is
 * recorded in instantiatedFloaters. Both filters walk that list and set each entry active or
 * inactive on their own, so a name filter replaces a class filter and vice versa. Disabling the
 * handler resets the view to class F1.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using TMPro;
using UnityEngine.UI;

public enum FireworkType
{
    Cake,
    Rocket,
    Shell,
    Firecracker,
    Fountain,
    Special,
    Singleshot
}

public enum FireworkClass
{
    F1,
    F2,
    F3,
    F4
}

/// <summary>
/// Marked serializable so an array of these can be edited in the inspector. Each one describes a
/// menu entry before it is built.
/// </summary>
[System.Serializable]
public class FloaterInstantiated
{
    public GameObject prefab;
    public FireworkType fireworkType;
    public FireworkClass fireworkClass;
    public Sprite icon;
    public string name;
}

public class SpawnMenuHandler : MonoBehaviour
{
    [SerializeField] private Canvas mainCanvas;

    [SerializeField] private FloaterInstantiated[] floaters;
    [SerializeField] private GameObject floaterPrefab;

    [SerializeField] private Transform cakeContent;
    [SerializeField] private Transform rocketContent;
    [SerializeField] private Transform shellContent;
    [SerializeField] private Transform firecrackersContent;
    [SerializeField] private Transform fountainContent;
    [SerializeField] private Transform specialContent;
    [SerializeField] private Transform singleshotsContent;

    /// <summary>
    /// Indexed by the int passed from UI events, so each field's argument must match its position
    /// in this array.
    /// </summary>
    [SerializeField] private TMP_InputField[] inputFields;

    [SerializeField] private ClassButton[] classButtons;




    [SerializeField] private List<Floater> instantiatedFloaters = new List<Floater>();

    [SerializeField] private GameObject[] menus;
    public GameObject[] Menus { get { return menus; } }

    public Canvas MainCanvas { get { return mainCanvas; } }

    /// <summary>
    /// Uses the text of the chosen field, so index 1 filters by the text in inputFields[1].
    /// </summary>
    public void UI_FilterByName(int index)
    {
        FilterByName(inputFields[index].text);
    }

    /// <summary>
    /// The int maps to the enum by declaration order, so 0 is F1 and 3 is F4. Any other int matches
    /// no entry and hides everything.
    /// </summary>
    public void UI_FilterByClass(int Class)
    {
        FilterByClass((FireworkClass)Class);
    }

    /// <summary>
    /// Leaves only F1 entries visible the next time the menu is enabled, which also clears any
    /// earlier name filter.
    /// </summary>
    public void OnDisable()
    {
        FilterByClass(FireworkClass.F1);
    }

    void Start()
    {
        InstantiateFloaters();
    }

    void InstantiateFloaters()
    {
        // The seven cases cover every FireworkType value. Each case does the same steps with a
        // different parent panel.
        foreach (FloaterInstantiated floater in floaters)
        {
            switch (floater.fireworkType)
            {
                case FireworkType.Cake:
                    GameObject cakeFloater = Instantiate(floaterPrefab, cakeContent);
                    cakeFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    // Only entries recorded in this list are reached by the two filters below.
                    instantiatedFloaters.Add(cakeFloater.GetComponent<Floater>());           
                    break;
                case FireworkType.Rocket:
                    GameObject rocketFloater = Instantiate(floaterPrefab, rocketContent);
                    rocketFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(rocketFloater.GetComponent<Floater>());
                    break;
                case FireworkType.Shell:
                    GameObject shellFloater = Instantiate(floaterPrefab, shellContent);
                    shellFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(shellFloater.GetComponent<Floater>());
                    break;
                case FireworkType.Firecracker:
                    GameObject firecrackerFloater = Instantiate(floaterPrefab, firecrackersContent);
                    firecrackerFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(firecrackerFloater.GetComponent<Floater>());
                    break;
                case FireworkType.Fountain:
                    GameObject fountainFloater = Instantiate(floaterPrefab, fountainContent);
                    fountainFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(fountainFloater.GetComponent<Floater>());
                    break;
                case FireworkType.Special:
                    GameObject specialFloater = Instantiate(floaterPrefab, specialContent);
                    specialFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(specialFloater.GetComponent<Floater>());
                    break;
                case FireworkType.Singleshot:
                    GameObject singleshotFloater = Instantiate(floaterPrefab, singleshotsContent);
                    singleshotFloater.GetComponent<Floater>().SetVariables(floater.prefab, floater.fireworkType, floater.fireworkClass, floater.icon, floater.name);
                    instantiatedFloaters.Add(singleshotFloater.GetComponent<Floater>());
                    break;
            }
        }
    }

    /// <summary>
    /// Compares the class exactly, so selecting F2 hides F1, F3 and F4 entries rather than showing
    /// F2 and below.
    /// </summary>
    public void FilterByClass(FireworkClass fireworkClass)
    {
        foreach (Floater floater in instantiatedFloaters)
        {
            if (floater.FireworkClass == fireworkClass)
            {
                floater.gameObject.SetActive(true);
            }
            else
            {
                floater.gameObject.SetActive(false);
            }
        }
    }

    public void FilterByName(string name)
    {
        foreach (Floater floater in instantiatedFloaters)
        {
            // A case-insensitive substring test. An empty string is found in every label, so
            // clearing the field shows every entry whatever class filter was active before.
            if (floater.Label.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                floater.gameObject.SetActive(true);
            }
            else
            {
                floater.gameObject.SetActive(false);
            }
        }
    }
}
