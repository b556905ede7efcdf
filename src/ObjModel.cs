/*
 * Turns OBJ text into a list of parts, one per run of faces sharing a material, and answers size
 * questions about them. Parse walks the text once, collecting every vertex position into one flat
 * x, y, z list that all parts index into, and appends each face to the current part as a triangle
 * fan. Triangles and Box then sum or scan over the parts, and ShrineMesh reads the parts to build
 * one Unity mesh each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MuckShrineOfTheMountain;

/// <summary>
/// Reads just enough Wavefront OBJ to hand Unity one mesh per material.
/// Polygons are split into triangle fans.
/// </summary>
internal sealed class ObjModel
{
    /// <summary>
    /// Parts come in the order their material runs first appear in the text, so a material used in
    /// two separate runs yields two parts.
    /// </summary>
    public readonly List<ObjPart> Parts;

    public ObjModel(List<ObjPart> parts)
    {
        Parts = parts;
    }

    public int Triangles
    {
        get
        {
            var total = 0;
            for (var i = 0; i < Parts.Count; i++)
            {
                total += Parts[i].Triangles;
            }

            return total;
        }
    }

    /// <summary>
    /// Lowest and highest point over the whole object.
    /// </summary>
    public void Bounds(out float minY, out float maxY)
    {
        Box(out _, out _, out minY, out maxY, out _, out _);
    }

    /// <summary>
    /// Full bounding box over every part.
    /// </summary>
    public void Box(out float minX, out float maxX, out float minY, out float maxY,
                    out float minZ, out float maxZ)
    {
        // Starting at the infinities means a model with no positions returns min above max, for
        // example minY = +Infinity and maxY = -Infinity.
        minX = minY = minZ = float.PositiveInfinity;
        maxX = maxY = maxZ = float.NegativeInfinity;
        for (var p = 0; p < Parts.Count; p++)
        {
            var positions = Parts[p].Positions;
            // Positions is read as flat x, y, z triples, so the loop steps by three.
            for (var i = 0; i < positions.Count; i += 3)
            {
                var x = positions[i];
                var y = positions[i + 1];
                var z = positions[i + 2];
                if (x < minX)
                {
                    minX = x;
                }

                if (x > maxX)
                {
                    maxX = x;
                }

                if (y < minY)
                {
                    minY = y;
                }

                if (y > maxY)
                {
                    maxY = y;
                }

                if (z < minZ)
                {
                    minZ = z;
                }

                if (z > maxZ)
                {
                    maxZ = z;
                }
            }
        }
    }

    public static ObjModel Parse(string text)
    {
        var vertices = new List<float>();
        var parts = new List<ObjPart>();
        ObjPart current = null;
        // Faces that come before any usemtl line are filed under stone.
        var material = "stone";

        if (string.IsNullOrEmpty(text))
        {
            return new ObjModel(parts);
        }

        // Splitting on both characters turns each CRLF into an empty line, which the length check
        // below skips.
        var lines = text.Split('\n', '\r');
        for (var l = 0; l < lines.Length; l++)
        {
            var line = lines[l].Trim();
            if (line.Length == 0 || line[0] == '#')
            {
                continue;
            }

            if (line.StartsWith("usemtl "))
            {
                material = line.Substring(7).Trim();
                // Clearing current forces the next face into a fresh part, even when the same
                // material name is set again.
                current = null;
                continue;
            }

            if (line.StartsWith("v "))
            {
                // Only the first three numbers are read, so a fourth w value is ignored, and a
                // malformed number throws out of Parse.
                var fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                vertices.Add(float.Parse(fields[1], CultureInfo.InvariantCulture));
                vertices.Add(float.Parse(fields[2], CultureInfo.InvariantCulture));
                vertices.Add(float.Parse(fields[3], CultureInfo.InvariantCulture));
                continue;
            }

            // Other line kinds such as vn, vt, o or g fall through every check and are ignored.
            if (line.StartsWith("f "))
            {
                var corners = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // This counts the vertices defined so far, so negative indices resolve relative to
                // this point in the file.
                var count = vertices.Count / 3;
                var polygon = new List<int>(corners.Length - 1);
                for (var c = 1; c < corners.Length; c++)
                {
                    polygon.Add(VertexIndex(corners[c], count));
                }

                // A face is a closed polygon. Start a new part when the
                // material changes so the renderer gets its colour too.
                if (polygon.Count < 3)
                {
                    continue;
                }

                if (current == null || current.Material != material)
                {
                    current = new ObjPart(material);
                    parts.Add(current);
                }

                // An n-corner face gives n minus 2 triangles, all sharing the first corner, so
                // corners 0 1 2 3 become (0,1,2) and (0,2,3).
                for (var t = 1; t < polygon.Count - 1; t++)
                {
                    current.Add(vertices, polygon[0], polygon[t], polygon[t + 1]);
                }
            }
        }

        return new ObjModel(parts);
    }

    private static int VertexIndex(string corner, int count)
    {
        // Only the position index before the first slash is used, and texture and normal indices
        // are dropped. For example, "5/2/1" gives 4, and with 8 vertices so far "-1" gives 7, the
        // last one.
        var fields = corner.Split('/');
        var raw = int.Parse(fields[0], CultureInfo.InvariantCulture);
        // OBJ counts from one; negative indices count back from the end.
        return raw < 0 ? count + raw : raw - 1;
    }
}
