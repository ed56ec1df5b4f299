// Stand-in for the Unity engine: UnityEngine.Rigidbody (state only, no simulation), BoxCollider,
// RaycastHit and Physics.Raycast against the world boxes of the colliders that exist.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
    }

    public partial class BoxCollider : Component
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The axis-aligned world box around the collider's eight transformed corners.
        public Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = m_Center + Vector3.Scale(m_Size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Component c in EngineHost.sceneComponents)
            {
                var col = c as BoxCollider;
                // Layers are never checked, so a collider on the Ignore Raycast layer is hit too.
                // Unity's Raycast without a mask skips that layer.
                if (col == null || col.m_Destroyed || !col.gameObject.activeInHierarchy) continue;
                Bounds b = col.bounds;
                float d;
                // As in Unity, a ray starting inside a collider does not hit it.
                if (b.Contains(ray.origin)) continue;
                if (!b.IntersectRay(ray, out d) || (hit && d >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d };
            }
            return hit;
        }
    }
}
