using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class UIUtils
{
    /// <summary>
    /// Tells whether a screen point is over any UI element, by raycasting it through the current
    /// EventSystem and counting the hits.
    /// </summary>
    public static bool IsPointerOverUIObject(Vector2 position)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }
}
