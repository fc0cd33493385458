// Stand-in for TextMeshPro (TMPro): texts print when set, an input field is focused while the event
// system has it selected, and a dropdown calls the handler wired to it when its value changes.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        string current = "";
        public string text
        {
            get => current;
            set
            {
                current = value ?? "";
                if (Engine.Visible(this)) Engine.Show($"text {Engine.Describe(this)}: {current.Replace("\n", "\\n")}");
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class TMP_Dropdown : Behaviour
    {
        int current;
        /// <summary>What the scene wires to onValueChanged; called when the value changes.</summary>
        public Action<int> onValueChanged;
        public int value
        {
            get => current;
            set { if (current == value) return; current = value; onValueChanged?.Invoke(value); }
        }
    }
}
