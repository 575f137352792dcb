// Stand-in for Lean Touch (Lean.Touch): the fingers down now, as the host fills them from the touches.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch
    {
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
    }

    public class LeanFinger
    {
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;

        // The last frame's movement, at the reference DPI (a scale of 1).
        public Vector2 ScaledDelta { get { return ScreenPosition - LastScreenPosition; } }

        public Vector3 GetWorldPosition(float distance, Camera camera)
        {
            return camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
        }
    }
}
