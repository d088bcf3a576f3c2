// Stand-in for UnityEngine's rendering types (the Unity engine is not here): plain holders of their
// data; nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            Bounds result = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 vertex in vertices)
            {
                result.Encapsulate(vertex);
            }
            bounds = result;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in EngineHost.FindAll<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            float tanHalf = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (2 * position.x / Screen.width - 1) * tanHalf * aspect;
            float y = (2 * position.y / Screen.height - 1) * tanHalf;
            Vector3 direction = transform.TransformDirection(new Vector3(x, y, 1));
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }
}
