using UnityEngine;

namespace MuckShrineOfTheMountain;

/// <summary>
/// Name for a client id, falling back to "Someone" when the id is unknown
/// or has no name.
/// </summary>
internal static class PlayerNames
{
    public static string Of(int clientId)
    {
        // A missing players table, an unknown id and an empty username all fall through to the
        // same fallback.
        if (GameManager.players != null && GameManager.players.TryGetValue(clientId, out var player)
            && player != null && !string.IsNullOrEmpty(player.username))
        {
            return player.username;
        }

        return "Someone";
    }
}
