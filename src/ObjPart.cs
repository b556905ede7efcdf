/*
 * Add copies three vertices by index out of a shared xyz list, adding nine floats per triangle, so
 * Triangles is Positions.Count divided by 9.
 */
using System.Collections.Generic;

namespace MuckShrineOfTheMountain
{
    // One material's share of a mesh, as flat xyz positions, three vertices a triangle.
    internal sealed class ObjPart
    {
        public readonly string Material;
        public readonly List<float> Positions = new List<float>();

        public ObjPart(string material)
        {
            Material = material;
        }

        public int Triangles { get { return Positions.Count / 9; } }

        public void Add(List<float> verts, int a, int b, int c)
        {
            Copy(verts, a);
            Copy(verts, b);
            Copy(verts, c);
        }

        void Copy(List<float> verts, int index)
        {
            // Vertex 2 reads verts[6], verts[7] and verts[8].
            int at = index * 3;
            Positions.Add(verts[at]);
            Positions.Add(verts[at + 1]);
            Positions.Add(verts[at + 2]);
        }
    }
}
