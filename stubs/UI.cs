// Stand-in for Unity's UI components (UnityEngine.UI: Text, RawImage, Image). Not Unity: they
// hold what would be shown (text, texture, material); nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Image : Graphic { }
}
