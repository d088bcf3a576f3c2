// Stand-in for UnityEngine's physics (the Unity engine is not here).
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        internal static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        internal static void Step(float deltaTime)
        {
        }
    }
}
