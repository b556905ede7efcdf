/*
 * Builds the embedded OBJ into Unity meshes once and hangs a child renderer for each part under
 * any parent it is given. Attach calls Ensure, which reads the manifest resource, parses it with
 * ObjModel and caches one mesh and one material name per part in parallel arrays, or else sets
 * failed so later calls return at once. Each Attach call then creates fresh GameObjects and fresh
 * coloured materials but shares the cached meshes. ShaderNow picks a lit shader and caches it once
 * one is found.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace MuckShrineOfTheMountain;

/// <summary>
/// The embedded obj, built into one child mesh per material.
/// </summary>
internal static class ShrineMesh
{
    public const string ResourceName = "MuckShrineOfTheMountain.shrine.obj";

    /// <summary>
    /// The meshes and materials arrays share indices: entry i of each comes from part i.
    /// </summary>
    private static Mesh[] meshes;
    private static string[] materials;
    private static bool failed;

    /// <summary>
    /// Shaded material per part, aligned with the parts.
    /// </summary>
    public static Material[] Attach(Transform parent)
    {
        Ensure();
        if (failed || meshes == null)
        {
            // The result is an empty array, not null, when the mesh could not be built, so callers
            // can loop over it without a null check.
            return new Material[0];
        }

        var shader = ShaderNow();
        var partMaterials = new Material[meshes.Length];
        for (var i = 0; i < meshes.Length; i++)
        {
            var go = new GameObject("ShrineOfTheMountain_" + materials[i]) { layer = 10 };
            go.transform.SetParent(parent, false);
            // Setting sharedMesh points every attached copy at the same cached mesh instead of a
            // copy of it.
            go.AddComponent<MeshFilter>().sharedMesh = meshes[i];
            var renderer = go.AddComponent<MeshRenderer>();
            // Without a shader the renderer is left without a material.
            if (shader != null)
            {
                var material = new Material(shader);
                material.color = ShrinePalette.ColorOf(materials[i]);
                // Every entry of partMaterials stays null when no shader was found.
                partMaterials[i] = material;
                renderer.sharedMaterial = material;
            }
        }

        return partMaterials;
    }

    public static string ReadResource()
    {
        var assembly = Assembly.GetExecutingAssembly();
        using (var stream = assembly.GetManifestResourceStream(ResourceName))
        {
            if (stream == null)
            {
                // A missing resource name gives null rather than an exception, and Ensure treats
                // that the same as empty text.
                return null;
            }

            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    private static void Ensure()
    {
        // The failed flag latches after the first error, so a missing or empty mesh is logged once
        // and never retried.
        if (meshes != null || failed)
        {
            return;
        }

        var text = ReadResource();
        if (string.IsNullOrEmpty(text))
        {
            failed = true;
            MountainPlugin.Log.LogError("Shrine of the Mountain mesh is missing from the assembly.");
            return;
        }

        var model = ObjModel.Parse(text);
        if (model.Triangles <= 0)
        {
            failed = true;
            MountainPlugin.Log.LogError("Shrine of the Mountain mesh parsed no triangles.");
            return;
        }

        meshes = new Mesh[model.Parts.Count];
        materials = new string[model.Parts.Count];
        for (var p = 0; p < model.Parts.Count; p++)
        {
            var part = model.Parts[p];
            materials[p] = part.Material;
            // HideAndDontSave keeps the cached meshes hidden, unsaved and out of
            // Resources.UnloadUnusedAssets.
            var mesh = new Mesh
            {
                name = "ShrineOfTheMountain_" + part.Material,
                hideFlags = HideFlags.HideAndDontSave
            };
            var vertices = new List<Vector3>(part.Positions.Count / 3);
            var indices = new List<int>(part.Triangles * 3);
            // Every position triple gets its own index in order, so no vertex is shared between
            // triangles and RecalculateNormals gives each face a flat normal.
            for (var i = 0; i < part.Positions.Count; i += 3)
            {
                vertices.Add(new Vector3(part.Positions[i], part.Positions[i + 1], part.Positions[i + 2]));
                indices.Add(vertices.Count - 1);
            }

            mesh.SetVertices(vertices);
            mesh.SetTriangles(indices, 0);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            meshes[p] = mesh;
        }
    }

    private static Shader shader;
    private static bool shaderLogged;

    private static Shader ShaderNow()
    {
        if (shader != null)
        {
            return shader;
        }

        shader = Shader.Find("Standard");
        if (shader == null)
        {
            shader = Shader.Find("Diffuse");
        }

        if (shader == null)
        {
            shader = Shader.Find("Legacy Shaders/Diffuse");
        }

        // A found shader is cached but a miss is not, so all three Shader.Find lookups run again
        // on every call, while shaderLogged limits the warning to once.
        if (shader == null && !shaderLogged)
        {
            shaderLogged = true;
            MountainPlugin.Log.LogWarning("Shrine of the Mountain found no lit shader. "
                + "The collider is still there.");
        }

        return shader;
    }
}
