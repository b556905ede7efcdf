/*
 * Runs each of the plug-in's jobs end to end through the example host, with all console output
 * captured in one shared writer. The static constructor deletes any old settings file, loads the
 * plug-in once and keeps its load log. Each test starts a fresh world with Host.Play, which builds
 * new managers whose Awake replaces each Instance, so lists from earlier tests do not carry over.
 * Run clears the writer before a step and returns only what that step printed.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using MuckShrineOfTheMountain;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One short test a job, through the plug-in as the example host joins it. Harmony's patches are
// process-wide, so the plug-in is loaded once for the whole run.
public class JobTests
{
    static readonly StringWriter Output = new StringWriter();
    static readonly string ConfigPath = Path.Combine("BepInEx", "config", MountainPlugin.Guid + ".cfg");
    static readonly string Loaded;

    static JobTests()
    {
        // Deleting the file first makes the load write every key with its default, which the
        // settings test then reads back.
        if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
        Console.SetOut(Output);
        Host.Load();
        Loaded = Output.ToString();
    }

    static string Run(Action play)
    {
        Output.GetStringBuilder().Clear();
        play();
        return Output.ToString();
    }

    static string[] Lines(string log, string part)
    {
        return log.Split('\n').Where(line => line.Contains(part)).ToArray();
    }

    // A new world whose first shrine is spent: two stacks wait for the next boss.
    static void Stacked()
    {
        Host.Play(4242, "Ann");
        Interactable shrine = Host.FirstShrine();
        Host.Use(shrine);
        Host.Use(shrine);
    }

    [Fact]
    public void LoadWritesTheSettingsFileAndReadsItsEdits()
    {
        Assert.Matches(@"Shrine of the Mountain 0\.1\.0 loaded\. Config [0-9A-F]{8}\.", Loaded);
        string written = File.ReadAllText(ConfigPath);
        foreach (string key in new[] { "Count", "MinSpacing", "Uses", "BonusPerStack", "MaxFactor",
            "BonusDropsPerStack", "BonusWhite", "BonusBlue", "BonusOrange", "VerboseLogging" })
            Assert.Contains(key + " = ", written);

        string edited = Path.GetTempFileName();
        // The replace only takes effect if the written default is 2; the test then expects 99 to
        // read back as 16, and the settings code to change with it.
        File.WriteAllText(edited, written.Replace("Count = 2", "Count = 99"));
        var config = new MountainConfig(new ConfigFile(edited));
        Assert.Equal(16, config.Count.Value);
        Assert.NotEqual(MountainPlugin.Cfg.Code(), config.Code());
    }

    [Fact]
    public void PlacementPutsShrinesOnGrassBySeed()
    {
        string log = Run(() => Host.Play(4242, "Ann"));
        Assert.Contains("Placed 2 Shrines of the Mountain (seed 4242)", log);
        Assert.Equal(2, ResourceManager.Instance.list.Count);
        foreach (var pair in ResourceManager.Instance.list)
        {
            Assert.True(ShrineIds.IsOurs(pair.Key));
            Assert.True(pair.Value.GetComponent<BoxCollider>().isTrigger);
            // The solid child, on the game's layer 10, stands on the grass.
            Vector3 at = pair.Value.transform.position;
            Assert.Equal(Host.GroundHeight, at.y, 3);
            // The mask holds only layer 10, so the terrain box on layer 8 is skipped; a ray from
            // 100 above hits the top of the solid child, which the test expects 2.3 above the
            // shrine's root.
            Assert.True(Physics.Raycast(at + new Vector3(0f, 100f, 0f), Vector3.down, out RaycastHit hit, 200f, 1 << 10));
            Assert.Equal(at.y + 2.3f, hit.point.y, 3);
        }
        Material[] parts = ShrineMesh.Attach(new GameObject("Parent").transform);
        Assert.Equal(ShrinePalette.ColorOf("stone"), Assert.Single(parts).color);

        string[] spots = Lines(log, "Mountain spot");
        Assert.Equal(2, spots.Length);
        // The same seed must log the same spots, and the next seed must log different ones.
        Assert.Equal(spots, Lines(Run(() => Host.Play(4242, "Ann")), "Mountain spot"));
        Assert.NotEqual(spots, Lines(Run(() => Host.Play(4243, "Ann")), "Mountain spot"));
    }

    [Fact]
    public void UsingAShrineAddsAStackUntilItIsSpent()
    {
        Host.Play(4242, "Ann");
        Interactable shrine = Host.FirstShrine();
        string log = Run(() => { Host.Use(shrine); Host.Use(shrine); Host.Use(shrine); });
        Assert.Contains("Shrine of the Mountain: Ann added a stack (1 stack on the next boss). 1 use left here.", log);
        Assert.Contains("Shrine of the Mountain: Ann added a stack (2 stacks on the next boss). It is spent.", log);
        Assert.Equal(2, MountainPlugin.Ledger.Stacks);
        Assert.Equal("Shrine of the Mountain (spent)", shrine.GetName());

        // New managers with the same seed make a new world, as WorldGate's rules decide for a new
        // manager and the same seed, so the count restarts at 1 stack; the empty name shows as
        // Someone.
        Host.Play(4242, "");
        Assert.Contains("Someone added a stack (1 stack", Run(() => Host.Use(Host.FirstShrine())));
    }

    [Fact]
    public void TheNextBossOnABossNightTakesTheStacks()
    {
        Stacked();
        Mob boss = null;
        string log = Run(() => boss = Host.BossNight(0));
        // Two stacks raise the spawn multiplier from 1 to 3.
        Assert.Equal(3f, boss.multiplier);
        Assert.Contains("armed boss 0 x3.00 (2 stacks)", log);
    }

    [Fact]
    public void TheStackedBossDropsBonusPowerupsWhenItDies()
    {
        Stacked();
        Vector3 corpse = Host.BossNight(0).transform.position;
        string log = Run(() => Host.BossDies(0));
        Assert.Contains("paid 2 bonus powerups", log);
        Assert.Contains("[Chat] The mountain boss falls. 2 extra powerups spill out.", log);
        // The stub's BossLoot drops nothing, so only the plug-in's two bonus powerups are in the
        // fresh item list; each lies 1.6 from the corpse across the ground and 0.5 above it.
        Assert.Equal(2, ItemManager.Instance.list.Count);
        foreach (GameObject item in ItemManager.Instance.list.Values)
        {
            Vector3 offset = item.transform.position - corpse;
            Assert.Equal(1.6, Math.Sqrt(offset.x * offset.x + offset.z * offset.z), 3);
            Assert.Equal(0.5, offset.y, 3);
        }
    }

    [Fact]
    public void ChatShowsEachUseAndPayoutOnce()
    {
        string[] chat = Lines(Run(() => { Stacked(); Host.BossNight(0); Host.BossDies(0); }), "[Chat] ");
        // Two uses and one payout give three lines, and each must appear once even though the
        // host's server sends chat back to it.
        Assert.Equal(3, chat.Length);
        Assert.Equal(3, chat.Distinct().Count());
    }
}
