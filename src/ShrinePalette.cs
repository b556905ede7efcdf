/*
 * Maps the model's material names to fixed RGB colours for ShrineMesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MuckShrineOfTheMountain;

/// <summary>
/// The colour in which the model's named materials are drawn.
/// </summary>
internal static class ShrinePalette
{
    /// <summary>
    /// Each entry holds RGB in the 0 to 1 range, and alpha is left at Color's default of 1.
    /// </summary>
    private static readonly Dictionary<string, float[]> Colors = new Dictionary<string, float[]>
    {
        { "stone", new float[] { 0.62f, 0.58f, 0.52f } },
        { "stone_dark", new float[] { 0.36f, 0.33f, 0.30f } },
        { "rock", new float[] { 0.42f, 0.48f, 0.52f } },
        { "snow", new float[] { 0.93f, 0.94f, 0.90f } },
        { "gold", new float[] { 0.95f, 0.72f, 0.22f } }
    };

    public static IEnumerable<string> Names
    {
        get { return Colors.Keys; }
    }

    /// <summary>
    /// The null check comes first because a Dictionary lookup throws on a null key.
    /// </summary>
    public static bool Knows(string material)
    {
        return material != null && Colors.ContainsKey(material);
    }

    public static Color ColorOf(string material)
    {
        // Null or unlisted names fall back to mid grey rather than throwing.
        if (material != null && Colors.TryGetValue(material, out var rgb))
        {
            return new Color(rgb[0], rgb[1], rgb[2]);
        }

        return new Color(0.5f, 0.5f, 0.5f);
    }
}
