/*
 * Constant identity strings for the plugin: its id, display name and version.
 */
namespace MuckShrineOfTheMountain;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "MuckShrineOfTheMountain";
    public const string PLUGIN_NAME = "Shrine of the Mountain";
    public const string PLUGIN_VERSION = "0.1.0";
}
