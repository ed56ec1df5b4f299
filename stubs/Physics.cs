// Stand-in for the Unity engine: UnityEngine.Rigidbody (state only, no simulation), Collider,
// BoxCollider, RaycastHit and Physics.Raycast against the world boxes of the colliders that exist.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
    }

    public partial class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public partial class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The axis-aligned world box around the collider's eight transformed corners.
        public override Bounds bounds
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
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Component c in EngineHost.sceneComponents)
            {
                var col = c as Collider;
                if (col == null || col.m_Destroyed || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                Bounds b = col.bounds;
                float d;
                // As in Unity, a ray starting inside a collider does not hit it.
                if (b.Contains(ray.origin)) continue;
                if (!b.IntersectRay(ray, out d) || d > maxDistance || (hit && d >= hitInfo.distance)) continue;
                hit = true;
                Vector3 p = ray.GetPoint(d);
                hitInfo = new RaycastHit { point = p, distance = d, collider = col, normal = FaceNormal(b, p) };
            }
            return hit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 local = p - b.center, e = b.extents;
            float dx = Mathf.Abs(Mathf.Abs(local.x) - e.x), dy = Mathf.Abs(Mathf.Abs(local.y) - e.y), dz = Mathf.Abs(Mathf.Abs(local.z) - e.z);
            if (dx <= dy && dx <= dz) return new Vector3(Mathf.Sign(local.x), 0f, 0f);
            if (dy <= dz) return new Vector3(0f, Mathf.Sign(local.y), 0f);
            return new Vector3(0f, 0f, Mathf.Sign(local.z));
        }
    }
}
