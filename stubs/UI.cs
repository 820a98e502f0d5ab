// Stand-in for Unity UI (UnityEngine.UI) and TextMesh Pro: Image, GraphicRaycaster, Button and
// TextMeshProUGUI. A bar's fill and a text are printed when they change.
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : Behaviour { }

    public class Image : Behaviour
    {
        private float _fillAmount = 1;

        public float fillAmount
        {
            get => _fillAmount;
            set
            {
                value = Mathf.Clamp01(value);
                if (value != _fillAmount)
                    Engine.Log(string.Format(CultureInfo.InvariantCulture, "bar {0} {1:0.00}", name, value));
                _fillAmount = value;
            }
        }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set
            {
                _text = value;
                Engine.Log("text " + name + ": " + value);
            }
        }
    }
}
