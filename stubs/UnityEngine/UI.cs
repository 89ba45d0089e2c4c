// Stand-in for the Unity engine, written for this project's scripts; not the engine.
// What is drawn keeps only its state: there is no renderer.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
        public bool enabled = true;
    }

    public class Font : Object
    {
        public Font(string name) => this.name = name;
    }

    public class RectTransform
    {
        public Vector3 localScale = Vector3.one;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Font font;
    }

    public class Image : Behaviour
    {
        RectTransform _rect;

        public RectTransform rectTransform => _rect ??= new RectTransform();
    }
}
