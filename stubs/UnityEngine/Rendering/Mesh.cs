// Stand-in for Unity's UnityEngine.Mesh and MeshFilter: real vertex, triangle and uv lists with bounds;
// plus StandInShapes, the placeholder meshes the stand-in scene uses in place of the game's art.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];
        // The filter whose own copy this is (see MeshFilter.mesh); not carried over by Instantiate.
        [System.NonSerialized] internal MeshFilter instanceOwner;
        public Bounds bounds;

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            _vertices = (Vector3[])source._vertices.Clone();
            _uv = (Vector2[])source._uv.Clone();
            _triangles = (int[])source._triangles.Clone();
            bounds = source.bounds;
        }

        public int vertexCount => _vertices.Length;

        // Getters hand out copies and setters take copies, as Unity's do.
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set
            {
                _vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
            set => _uv = (Vector2[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                _triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh sharedMesh
        {
            get => _mesh;
            set => _mesh = value;
        }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh once.
        public Mesh mesh
        {
            get
            {
                if (_mesh != null && _mesh.instanceOwner != this)
                {
                    _mesh = new Mesh(_mesh) { instanceOwner = this };
                }
                return _mesh;
            }
            set => _mesh = value;
        }
    }

    public static class StandInShapes
    {
        // A flat disc: vertex 0 is the centre, then rimVertices rim points in order around it
        // (counter-clockwise from +x), with a triangle fan from the centre.
        public static Mesh Circle(int rimVertices = 32, float radius = 0.5f)
        {
            Vector3[] vertices = new Vector3[rimVertices + 1];
            Vector2[] uv = new Vector2[rimVertices + 1];
            int[] triangles = new int[rimVertices * 3];
            uv[0] = new Vector2(0.5f, 0.5f);
            for (int i = 0; i < rimVertices; i++)
            {
                float angle = 2f * Mathf.PI * i / rimVertices;
                vertices[i + 1] = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
                uv[i + 1] = new Vector2(Mathf.Cos(angle) * 0.5f + 0.5f, Mathf.Sin(angle) * 0.5f + 0.5f);
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = (i + 1) % rimVertices + 1;
                triangles[i * 3 + 2] = i + 1;
            }
            Mesh mesh = new Mesh { name = "Circle" };
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            return mesh;
        }
    }
}
