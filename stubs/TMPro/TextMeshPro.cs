// Stand-in for TextMeshPro (Unity's text package): a text component that prints each new text it is given.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        private string shown;

        public string text { get => shown; set => shown = Engine.ShowText(this, shown, value); }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
