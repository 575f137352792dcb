// Stand-in for the Unity engine's modules: UnityEngine.UI (Text, Image, Button; no layout to rebuild), an
// event system that finds no UI under a point (nothing is drawn), UnityEngine.SceneManagement and
// UnityEngine.Purchasing's reasons.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Color color = Color.white;
        float fill = 1;
        // Kept between 0 and 1, as Unity's.
        public float fillAmount { get { return fill; } set { fill = System.Math.Clamp(value, 0, 1); } }
        public Sprite sprite;
    }

    // Its image is the Image on its object.
    public class Button : Component
    {
        public bool interactable = true;
        public Image image { get { return GetComponent<Image>(); } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here; Unity rebuilds the layout at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        /// <summary>
        /// Adds no results here, unlike Unity.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, DuplicateTransaction }
}
