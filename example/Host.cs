// The example host: loads the plug-in as the mod loader does and plays the game's side as the
// host of a one-player game, so that every job runs through the plug-in's own code.
//   dotnet run --project example -- SEED NAME
using System;
using System.Linq;
using MuckShrineOfTheMountain;
using UnityEngine;

public static class Host
{
    public const int TerrainLayer = 8;
    public const float GroundHeight = 10f;

    public static void Main(string[] args)
    {
        Load();
        Play(int.Parse(args[0]), args.Length > 1 ? args[1] : "");

        Interactable shrine = FirstShrine();
        while (!shrine.IsStarted()) Use(shrine);
        Use(shrine);

        Mob boss = BossNight(0);
        Console.WriteLine("Boss multiplier: " + boss.multiplier);
        BossDies(0);
        foreach (var item in ItemManager.Instance.list)
            Console.WriteLine("Item " + item.Key + ": " + item.Value.name + " at " + item.Value.transform.position);
    }

    // As the loader does: the plug-in is a component, and its Awake reads the settings file.
    public static MountainPlugin Load()
    {
        return new GameObject("BepInEx_Manager").AddComponent<MountainPlugin>();
    }

    // A new world: the host's managers, a grass plain over the whole map, then world generation.
    public static void Play(int seed, string name)
    {
        LocalClient.serverOwner = true;
        GameManager.players[LocalClient.clientId] = new Player { username = name };
        GameManager.seed = seed;

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<ResourceManager>();
        managers.AddComponent<MobManager>();
        managers.AddComponent<ChatBox>();
        ItemManager items = managers.AddComponent<ItemManager>();
        items.white = new[] { new Powerup { id = 0 }, new Powerup { id = 1 }, new Powerup { id = 2 } };
        items.blue = new[] { new Powerup { id = 10 }, new Powerup { id = 11 }, new Powerup { id = 12 } };
        items.orange = new[] { new Powerup { id = 20 }, new Powerup { id = 21 }, new Powerup { id = 22 } };

        BoxCollider ground = new GameObject("Terrain") { layer = TerrainLayer }.AddComponent<BoxCollider>();
        ground.size = new Vector3(MapGenerator.mapChunkSize * 2f, GroundHeight, MapGenerator.mapChunkSize * 2f);
        ground.center = new Vector3(0f, GroundHeight / 2f, 0f);

        StructureSpawner spawner = new GameObject("StructureSpawner").AddComponent<StructureSpawner>();
        spawner.ChunkSize = 0;
        spawner.worldScale = 1f;
        spawner.whatIsTerrain = 1 << TerrainLayer;
        spawner.Start();
    }

    public static Interactable FirstShrine()
    {
        return ResourceManager.Instance.list.Values
            .Select(go => go.GetComponent<Interactable>()).First(shrine => shrine != null);
    }

    public static void Use(Interactable shrine)
    {
        shrine.Interact();
        Console.WriteLine("Prompt: " + shrine.GetName());
    }

    public static Mob BossNight(int mobId)
    {
        MobSpawner.ServerSpawnNewMob(mobId, 0, new Vector3(20f, GroundHeight, 20f), 1f, 1f, Mob.BossType.BossNight, -1);
        return MobManager.Instance.mobs[mobId];
    }

    // The boss's loot falls around its corpse, then the boss leaves the world.
    public static void BossDies(int mobId)
    {
        LootExtra.BossLoot(MobManager.Instance.mobs[mobId].transform, Mob.BossType.BossNight);
        MobManager.Instance.mobs.Remove(mobId);
    }
}
