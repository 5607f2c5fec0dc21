// Stand-in for UnityEngine.UI (engine not available here): Graphic, Image and Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        // UI objects are expected to be built with a RectTransform.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = System.Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
