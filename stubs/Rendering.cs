// Stand-in for the Unity engine: UnityEngine.Renderer, SpriteRenderer, Material, Sprite, Texture,
// Texture2D and Camera. Nothing is drawn; these keep their state, and the camera turns screen points
// into rays with a perspective projection.
using System;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material m_Material;
        bool m_OwnMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        // Unity hands each renderer its own copy of the shared material on first use.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    // The copy keeps the source material's name, whereas Unity names a renderer's
                    // instance material with " (Instance)" appended.
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(null);
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_OwnMaterial = true;
            }
        }
    }

    public sealed partial class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public partial class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;

        public Material(Material source)
        {
            if (source == null)
            {
                name = "Default-Material";
                return;
            }
            name = source.name;
            m_Color = source.m_Color;
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public partial class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed partial class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite() { }

        // 100 pixels a unit.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / 100f;
                Vector2 center = Vector2.Scale(new Vector2(0.5f, 0.5f) - m_Pivot, size);
                return new Bounds(center, size);
            }
        }
    }

    public sealed partial class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        [Obsolete("Property fov has been deprecated. Use Camera.fieldOfView instead (UnityUpgradable) -> fieldOfView", false)]
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

        // The first enabled camera of an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineHost.sceneComponents)
                    if (c is Camera cam && !cam.m_Destroyed && cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float aspect = (float)Screen.width / Screen.height;
            float tanHalf = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            Vector3 direction = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
            // The ray starts at the camera's position, whereas Unity starts it on the camera's
            // near clipping plane.
            return new Ray(transform.position, transform.rotation * direction);
        }
    }
}
