// Stand-in for TextMeshPro (TMPro): a UI text component that keeps its text and colour; a change of
// text adds a line to the engine log.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        string value = "";
        public Color color = Color.white;
        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                Debug.Log("text " + name + ": \"" + value + "\"");
            }
        }
    }
}
