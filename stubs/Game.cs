// Stand-in for the game's own types that the plug-in names, not the game: a plain single-host
// model of its world, mobs, items, chat and networking, written from the plug-in's calls, so the
// plug-in's code can run outside the game. The game's own structures and boss loot are not here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface Interactable
{
    void Interact();
    void LocalExecute();
    void ServerExecute(int fromClient = -1);
    void AllExecute();
    void RemoveObject();
    string GetName();
    bool IsStarted();
}

public interface SharedObject
{
    void SetId(int id);
    int GetId();
}

public class Player
{
    public string username;
}

public static class GameManager
{
    public static Dictionary<int, Player> players = new Dictionary<int, Player>();
    public static int seed;

    public static int GetSeed() { return seed; }
}

public static class LocalClient
{
    public static bool serverOwner;
    public static int clientId;
}

public static class MapGenerator
{
    public static int mapChunkSize = 400;
}

public class TextureData
{
    public enum TerrainType { Water, Sand, Grass, Rock, Snow }
}

public static class WorldUtility
{
    public static TextureData.TerrainType WorldHeightToBiome(float height)
    {
        if (height < 2f) return TextureData.TerrainType.Water;
        if (height < 5f) return TextureData.TerrainType.Sand;
        if (height < 30f) return TextureData.TerrainType.Grass;
        return height < 60f ? TextureData.TerrainType.Rock : TextureData.TerrainType.Snow;
    }
}

public class StructureSpawner : MonoBehaviour
{
    public float worldScale = 1f;
    public int ChunkSize;
    public int whatIsTerrain;

    // The game's own structures are not rebuilt here.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }
}

public class ResourceManager : MonoBehaviour
{
    public static ResourceManager Instance;
    public Dictionary<int, GameObject> list = new Dictionary<int, GameObject>();

    void Awake() { Instance = this; }

    public void AddObject(int id, GameObject go) { list[id] = go; }
}

public class Mob : MonoBehaviour
{
    public enum BossType { None, BossNight }

    public float multiplier;
}

public class MobManager : MonoBehaviour
{
    public static MobManager Instance;
    public Dictionary<int, Mob> mobs = new Dictionary<int, Mob>();

    void Awake() { Instance = this; }
}

public static class MobSpawner
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ServerSpawnNewMob(int mobId, int mobType, Vector3 position, float multiplier,
        float bossMultiplier, Mob.BossType bossType, int guardianType)
    {
        Mob mob = new GameObject("Mob " + mobId).AddComponent<Mob>();
        mob.transform.position = position;
        mob.multiplier = multiplier;
        MobManager.Instance.mobs[mobId] = mob;
    }
}

public static class LootExtra
{
    // The game's own boss drop is not rebuilt here.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void BossLoot(Transform dropTransform, Mob.BossType bossType) { }
}

public class Powerup
{
    public int id;
}

public class ItemManager : MonoBehaviour
{
    public static ItemManager Instance;
    public Dictionary<int, GameObject> list = new Dictionary<int, GameObject>();
    public Powerup[] white = new Powerup[0], blue = new Powerup[0], orange = new Powerup[0];
    readonly System.Random random = new System.Random();
    int nextId;

    void Awake() { Instance = this; }

    public int GetNextId() { return nextId++; }

    // A tier by the weights, among the tiers that have a powerup, then a powerup of it.
    public Powerup GetRandomPowerup(float whiteWeight, float blueWeight, float orangeWeight)
    {
        Powerup[][] tiers = { white, blue, orange };
        float[] weights = { whiteWeight, blueWeight, orangeWeight };
        double total = 0;
        for (int i = 0; i < 3; i++)
        {
            // An empty tier, or one with no weight, cannot be picked.
            if (tiers[i].Length == 0 || !(weights[i] > 0f)) weights[i] = 0f;
            total += weights[i];
        }
        double roll = random.NextDouble() * total;
        Powerup[] picked = null;
        for (int i = 0; i < 3; i++)
        {
            if (weights[i] == 0f) continue;
            picked = tiers[i];
            if ((roll -= weights[i]) < 0) break;
        }
        return picked == null ? null : picked[random.Next(picked.Length)];
    }

    public void DropPowerupAtPosition(int powerupId, Vector3 position, int objectId)
    {
        GameObject item = new GameObject("Powerup " + powerupId);
        item.transform.position = position;
        list.Add(objectId, item);
    }
}

public class ChatBox : MonoBehaviour
{
    public static ChatBox Instance;

    void Awake() { Instance = this; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AppendMessage(int fromUser, string message, string fromUsername)
    {
        Console.WriteLine("[Chat] " + (string.IsNullOrEmpty(fromUsername) ? "" : fromUsername + ": ") + message);
    }
}

// One host and no other client: what a client sends reaches this host's server at once.
public static class ClientSend
{
    public static void Interact(int objectId)
    {
        GameObject go;
        if (!ResourceManager.Instance.list.TryGetValue(objectId, out go)) return;
        Interactable target = go.GetComponent<Interactable>();
        target.ServerExecute(LocalClient.clientId);
        // The server's broadcast back to every client, the host among them.
        target.AllExecute();
    }
}

public static class ServerSend
{
    // The host is a client of its own server, so its chat gets the line back.
    public static void SendChatMessage(int fromClient, string username, string message)
    {
        if (ChatBox.Instance != null) ChatBox.Instance.AppendMessage(fromClient, message, username);
    }

    // Sent to the clients other than the host, and there are none.
    public static void DropPowerupAtPosition(int powerupId, int objectId, Vector3 position) { }
}
