// Stand-in for the Unity engine (UnityEngine.UI): the UI graphics the game places and colours.
namespace UnityEngine.UI
{
    /// <summary>A UI element drawn in a RectTransform, tinted by its colour.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    /// <summary>A UI picture showing a sprite.</summary>
    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        public string text = "";
    }
}
