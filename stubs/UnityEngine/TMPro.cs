// Stand-in for TextMesh Pro (package TMPro; the Unity engine is not here): the text components hold
// their text and colour; nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private Color colorValue = Color.white;

        public virtual string text { get; set; } = "";

        public override Color color { get { return colorValue; } set { colorValue = value; } }
    }

    /// <summary>Text in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
