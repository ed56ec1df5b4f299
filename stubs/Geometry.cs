// Stand-in for the Unity engine: the UnityEngine.Rect, UnityEngine.Bounds and UnityEngine.Ray structs.
using System;

namespace UnityEngine
{
    public partial struct Rect
    {
        // Only the size is kept: nothing reads where a rect is.
        float m_Width, m_Height;

        /// <summary>
        /// x and y are discarded, so this stub has no x, y, position or center, which Unity's Rect
        /// provides.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            m_Width = width;
            m_Height = height;
        }

        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }
    }

    public partial struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 size { get { return m_Extents * 2f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        // Slab test; distance is along the ray from its origin (0 when the origin is inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            double tMin = 0.0, tMax = double.PositiveInfinity;
            Vector3 lo = min, hi = max;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] l = { lo.x, lo.y, lo.z };
            float[] h = { hi.x, hi.y, hi.z };
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12)
                {
                    if (o[i] < l[i] || o[i] > h[i]) return false;
                    continue;
                }
                double t1 = (l[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { double tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = (float)tMin;
            return true;
        }
    }

    public partial struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }
}
