// The host's part: does what the loader and the game would do, so the plug-in can be run by hand.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;
using imNotGonnaSugarcoatIt;

// Set before the plug-in is added, because its Info location is built from this folder.
BaseUnityPlugin.PluginsFolder = Path.GetFullPath(args[0]);
new GameObject("Canvas");
StyleHUD hud = new GameObject("StyleHUD").AddComponent<StyleHUD>();
new GameObject("Plugin").AddComponent<Plugin>();
// A zero-length frame steps each started coroutine once and calls Update without using up any
// time.
Engine.RunFrame(0f);
Console.WriteLine($"{Plugin.CustomParryImages.Count} pictures and {Plugin.CustomParrySounds.Count} sounds loaded");
foreach (string stat in args.Skip(1))
{
    hud.AddPoints(100, stat);
    Console.WriteLine($"scored {stat}");
    // Six samples a quarter second apart, from 0.00 to 1.25 s, each printed before the next frame
    // moves time on.
    for (int frame = 0; frame <= 5; frame++)
    {
        Image image = GameObject.Find("SugarcoatImageCentered")?.GetComponent<Image>();
        AudioClip clip = GameObject.Find("ParrySoundObj")?.GetComponent<AudioSource>().clip;
        Console.WriteLine($"  {frame * 0.25f:0.00} s: picture " + (image == null ? "hidden" : $"{image.sprite.rect.width}x{image.sprite.rect.height} alpha {image.color.a:0.00}") + ", sound " + (clip == null ? "none" : $"{clip.length:0.000} s"));
        Engine.RunFrame(0.25f);
    }
}
