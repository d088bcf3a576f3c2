// Stand-in for UnityEngine.UI (the Unity engine is not here): Graphic, MaskableGraphic, Text and Image
// hold their data (text, colour, sprite); nothing is laid out or drawn.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// The object's transform as a RectTransform. GameObjects start with a plain Transform, so the
        /// first call puts a RectTransform in its place (same local values, parent and children), as
        /// Unity gives every UI object one; `transform` returns it from then on.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                Transform current = transform;
                if (current is RectTransform rect)
                {
                    return rect;
                }
                rect = new RectTransform { owner = gameObject };
                rect.localPosition = current.localPosition;
                rect.localRotation = current.localRotation;
                rect.localScale = current.localScale;
                rect.parentTransform = current.parentTransform;
                if (current.parentTransform != null)
                {
                    var siblings = current.parentTransform.children;
                    siblings[siblings.IndexOf(current)] = rect;
                }
                foreach (Transform child in current.children)
                {
                    child.parentTransform = rect;
                    rect.children.Add(child);
                }
                gameObject.components[0] = rect;
                return rect;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
