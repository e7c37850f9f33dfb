// Stand-in for the BepInEx loader: the plug-in attribute and the plug-ins' base class.
using System;
using System.IO;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }

    public class PluginInfo
    {
        public string Location;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        // The loader's plugins folder; the host's part names it before a plug-in wakes.
        public static string PluginsFolder;

        public PluginInfo Info => new PluginInfo { Location = Path.Combine(PluginsFolder, Path.GetFileName(GetType().Assembly.Location)) };
    }
}
