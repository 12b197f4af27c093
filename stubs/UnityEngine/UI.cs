/*
 * Stand-in for the Unity engine's UI pieces that the cross-sell ad uses: UnityEngine.UI's Image
 * and CanvasScaler, RectTransform, and UnityEngine.EventSystems' EventSystem.
 */
namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;

        public Vector3 localScale { get { return transform.localScale; } set { transform.localScale = value; } }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>The scene's active event system, if any.</summary>
        public static EventSystem current { get { return (EventSystem)Object.FindObjectOfType(typeof(EventSystem)); } }
    }
}
