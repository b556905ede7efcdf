using HarmonyLib;
using UnityEngine;

namespace MuckShrineOfTheMountain
{
    // The host is a client of its own server, so it hears its own broadcast and would print every
    // activation twice. Only our own lines are gated; everything else still prints.
    [HarmonyPatch(typeof(ChatBox), nameof(ChatBox.AppendMessage))]
    static class ChatEchoPatch
    {
        static bool Prefix(string message)
        {
            // Lines that are not ours always print. Without a gate, ours print too.
            if (!MountainText.IsOurs(message) || MountainPlugin.Echo == null) return true;
            return MountainPlugin.Echo.Allow(message, Time.time);
        }
    }
}
