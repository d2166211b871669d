// Stands in for DebugExtension, the debug-drawing helper library the gizmo and debug code calls
// (ButterflyFly, LookingManager, CatOnTree). Nothing is drawn here, so every call does nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawBounds(Bounds bounds)
    {
    }

    public static void DrawPoint(Vector3 position, float scale)
    {
    }

    public static void DebugPoint(Vector3 position, float scale, float duration, bool depthTest)
    {
    }
}
