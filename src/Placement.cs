using System;
using System.Collections.Generic;

namespace MuckShrineOfTheMountain;

/// <summary>
/// World decisions that have a right answer under test. Kept free of
/// Unity types.
/// </summary>
internal static class Placement
{
    /// <summary>
    /// Salt for the seed hash that numbers the candidate spots. The result
    /// depends only on the map seed, so every peer gets the same spots.
    /// </summary>
    public const int Salt = 1297370673;

    /// <summary>
    /// Fraction used around biome edges when checking placement.
    /// </summary>
    public const float BiomeMargin = 0.5f;

    public const int MaxCount = 16;
    public const float StandDistance = 2.5f;
    public const float StandHeight = 1.0f;
    public const float AimAboveBase = 0.7f;

    /// <summary>
    /// Keeps the count in 0..MaxCount, so negative config values mean none.
    /// </summary>
    public static int ClampCount(int count)
    {
        if (count < 0)
        {
            return 0;
        }

        return count > MaxCount ? MaxCount : count;
    }

    /// <summary>
    /// Half the side of the playable square.
    /// </summary>
    public static float HalfExtent(int mapChunkSize, float worldScaleAfterBuffer)
    {
        // Example: a chunk size of 200 at scale 3 gives 300, so spots fall within ±300.
        return mapChunkSize / 2f * worldScaleAfterBuffer;
    }

    /// <summary>
    /// One candidate for attempt <paramref name="attempt"/>. Candidates
    /// are numbered, not drawn in a loop, so every peer walks the same
    /// sequence whatever it rejected on its way.
    /// </summary>
    public static (double x, double z) Candidate(int seed, int attempt, float halfExtent)
    {
        // Even hash index for x and odd for z, so the attempts never share an index.
        var x = (Hash01.Of(seed, Salt, 2 * attempt) * 2.0 - 1.0) * halfExtent;
        // Hash01 is assumed to lie in [0, 1), which maps to [-halfExtent, halfExtent).
        var z = (Hash01.Of(seed, Salt, 2 * attempt + 1) * 2.0 - 1.0) * halfExtent;
        return (x, z);
    }

    /// <summary>
    /// True when no placed point lies closer than
    /// <paramref name="minSpacing"/> on the x-z plane.
    /// </summary>
    public static bool FarEnough(IReadOnlyList<(double x, double z)> placed, double x, double z,
                                 float minSpacing)
    {
        // Compares squared distances to avoid a square root. Points exactly minSpacing apart are
        // accepted.
        var limit = (double)minSpacing * minSpacing;
        for (var i = 0; i < placed.Count; i++)
        {
            var dx = placed[i].x - x;
            var dz = placed[i].z - z;
            // Height is ignored here; only x and z count.
            if (dx * dx + dz * dz < limit)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// All three checks must pass.
    /// </summary>
    public static bool InsideGrass(bool hit, bool below, bool above)
    {
        return hit && below && above;
    }

    /// <summary>
    /// Where the player stands and where it looks.
    /// </summary>
    public static void StandAndAim(float x, float y, float z,
                                   out float sx, out float sy, out float sz,
                                   out float ax, out float ay, out float az)
    {
        // The stand point is offset along +x only; the aim stays over the base point.
        sx = x + StandDistance;
        sy = y + StandHeight;
        sz = z;
        ax = x;
        ay = y + AimAboveBase;
        az = z;
    }
}
