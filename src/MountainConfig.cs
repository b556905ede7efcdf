/*
 * Binds the mod's ten settings into a BepInEx config file and keeps the resulting entries for the
 * rest of the mod to read. Each setting gets a default, and all except VerboseLogging also get an
 * AcceptableValueRange. Code folds the nine gameplay values into one hex token through
 * ConfigStamp, turning each float into an integer first, so clients can compare tokens in the log.
 * VerboseLogging is left out of the token, so turning it on never changes it.
 */
using System;
using BepInEx.Configuration;

namespace MuckShrineOfTheMountain
{
    // One bag for the settings, so nothing else has to know how they were spelled.
    internal sealed class MountainConfig
    {
        /// <summary>
        /// Entries are set once in the constructor, and callers read .Value at the moment of use,
        /// so nothing here caches a setting.
        /// </summary>
        public readonly ConfigEntry<int> Count;
        public readonly ConfigEntry<float> MinSpacing;
        public readonly ConfigEntry<int> Uses;
        public readonly ConfigEntry<float> BonusPerStack;
        public readonly ConfigEntry<float> MaxFactor;
        public readonly ConfigEntry<int> BonusDropsPerStack;
        public readonly ConfigEntry<float> BonusWhite;
        public readonly ConfigEntry<float> BonusBlue;
        public readonly ConfigEntry<float> BonusOrange;
        public readonly ConfigEntry<bool> VerboseLogging;

        /// <summary>
        /// Bind creates each entry with its default when the file lacks it and otherwise loads the
        /// stored value. The range keeps a loaded value inside its bounds, so Count stays within 0
        /// to 16 and Uses within 1 to 8.
        /// </summary>
        public MountainConfig(ConfigFile cfg)
        {
            Count = cfg.Bind("World", "Count", 2,
                new ConfigDescription(
                    "How many Shrines of the Mountain to place on grass on each map, including each Wave Run island. 0 places none. On by default. Every player should use the same value.",
                    new AcceptableValueRange<int>(0, 16)));
            MinSpacing = cfg.Bind("World", "MinSpacing", 80f,
                new ConfigDescription(
                    "Minimum distance in meters between shrines. Every player should use the same value.",
                    new AcceptableValueRange<float>(10f, 500f)));
            Uses = cfg.Bind("Shrine", "Uses", 2,
                new ConfigDescription(
                    "Free activations on each shrine. Risk of Rain 2 uses the shrine twice. Every player should use the same value.",
                    new AcceptableValueRange<int>(1, 8)));
            BonusPerStack = cfg.Bind("Fight", "BonusPerStack", 1f,
                new ConfigDescription(
                    "Added to 1 for each stack on the next boss. 1 makes one stack double health and damage, the weight of one extra boss. The host's value is the one that matters.",
                    new AcceptableValueRange<float>(0f, 4f)));
            MaxFactor = cfg.Bind("Fight", "MaxFactor", 8f,
                new ConfigDescription(
                    "The most the stacked boss's health and damage are multiplied, however many stacks are waiting. 8 is eight times a normal boss. 128 stacks at BonusPerStack 4 would be 513 without this. The host's value is the one that matters.",
                    new AcceptableValueRange<float>(1f, 32f)));
            BonusDropsPerStack = cfg.Bind("Fight", "BonusDropsPerStack", 1,
                new ConfigDescription(
                    "Extra powerups when the stacked boss dies, per stack. Capped at 12 for the whole fight. The host's value is the one that matters.",
                    new AcceptableValueRange<int>(0, 6)));
            BonusWhite = cfg.Bind("Fight", "BonusWhite", 1f,
                new ConfigDescription(
                    "White weight for a bonus powerup. Passed to ItemManager.GetRandomPowerup with the blue and orange weights.",
                    new AcceptableValueRange<float>(0f, 100f)));
            BonusBlue = cfg.Bind("Fight", "BonusBlue", 3f,
                new ConfigDescription(
                    "Blue weight for a bonus powerup.",
                    new AcceptableValueRange<float>(0f, 100f)));
            BonusOrange = cfg.Bind("Fight", "BonusOrange", 1f,
                new ConfigDescription(
                    "Orange weight for a bonus powerup.",
                    new AcceptableValueRange<float>(0f, 100f)));
            VerboseLogging = cfg.Bind("Debug", "VerboseLogging", false,
                "Log each shrine spot and each accepted use.");
        }

        public string Code()
        {
            // Floats become integers before hashing: spacing in hundredths, BonusPerStack and
            // MaxFactor in thousandths, and the weights in hundredths. With the defaults the
            // folded values are 2, 8000, 2, 1000, 8000, 1, 100, 300 and 100. Math.Round with no
            // mode rounds halves to even. Values closer together than the scale step give the same
            // token, so MinSpacing 80.004 matches 80.
            return ConfigStamp.Code(
                Count.Value,
                (int)Math.Round(MinSpacing.Value * 100f),
                Uses.Value,
                (int)Math.Round(BonusPerStack.Value * 1000f),
                (int)Math.Round(MaxFactor.Value * 1000f),
                BonusDropsPerStack.Value,
                (int)Math.Round(BonusWhite.Value * 100f),
                (int)Math.Round(BonusBlue.Value * 100f),
                (int)Math.Round(BonusOrange.Value * 100f));
        }
    }
}
