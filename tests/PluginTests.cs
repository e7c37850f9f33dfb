using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;
using imNotGonnaSugarcoatIt;
using Xunit;

// The Harmony patch and the engine stand-in are process-wide: the plug-in wakes once, and the tests
// of this one class run one after another.
public class PluginTests
{
    private static readonly GameObject canvas = new GameObject("Canvas");
    private static readonly StyleHUD hud = new GameObject("StyleHUD").AddComponent<StyleHUD>();

    static PluginTests()
    {
        BaseUnityPlugin.PluginsFolder = Path.Combine(AppContext.BaseDirectory, "data");
        new GameObject("Plugin").AddComponent<Plugin>();
    }

    public PluginTests()
    {
        // xUnit makes a new instance for each test, so this five-second frame outlasts the
        // one-second fade and the sound lengths checked below.
        Engine.RunFrame(5f);
    }

    private static Image Picture() => GameObject.Find("SugarcoatImageCentered")?.GetComponent<Image>();

    private static AudioSource Sound() => GameObject.Find("ParrySoundObj")?.GetComponent<AudioSource>();

    [Fact]
    public void StartLoadsOnlyParryPicturesAndSoundsAtTheirRealSize()
    {
        Assert.Equal(new[] { (20, 10), (40, 30) }, Plugin.CustomParryImages.Select(t => (t.width, t.height)).Order());
        // Lengths are rounded to three places because they come from sample counts divided by
        // channels and sample rate.
        Assert.Equal(new[] { 0.504, 0.648 }, Plugin.CustomParrySounds.Select(c => Math.Round(c.length, 3)).Order());
    }

    [Fact]
    public void ParryShowsALoadedPictureFadingOverOneSecond()
    {
        hud.AddPoints(1, "parry");
        Image image = Picture();
        Assert.Contains(Plugin.CustomParryImages, t => new Rect(0, 0, t.width, t.height) == image.sprite.rect);
        Assert.Equal(new Vector2(413f, 360f), image.gameObject.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(1f, image.color.a);
        Engine.RunFrame(0.25f);
        // A quarter of the one-second fade has passed, so alpha falls from 1 to 0.75.
        Assert.Equal(0.75f, image.color.a);
        Engine.RunFrame(0.75f);
        Assert.Null(Picture());
    }

    [Fact]
    public void ParryPlaysALoadedClipUntilItsLengthHasPassed()
    {
        hud.AddPoints(1, "parry");
        AudioSource sound = Sound();
        Assert.Contains(sound.clip, Plugin.CustomParrySounds);
        Assert.Equal(1f, sound.volume);
        // Stopping 0.01 s short of the clip's length keeps the object alive; the further 0.02 s
        // carries it past that length.
        Engine.RunFrame(sound.clip.length - 0.01f);
        Assert.NotNull(Sound());
        Engine.RunFrame(0.02f);
        Assert.Null(Sound());
    }

    [Theory]
    [InlineData("ENEMY.PaRRy", true)]
    [InlineData("kill", false)]
    [InlineData(null, false)]
    [InlineData("", false)]
    public void OnlyStatsNamedParryInAnyCaseShowAndPlay(string stat, bool parry)
    {
        hud.AddPoints(1, stat);
        Assert.Equal(parry, Picture() != null);
        Assert.Equal(parry, Sound() != null);
    }

    [Fact]
    public void SecondParryRestartsTheFadeOnTheSameOverlay()
    {
        hud.AddPoints(1, "parry");
        Image first = Picture();
        Engine.RunFrame(0.5f);
        hud.AddPoints(1, "parry");
        Engine.RunFrame(0.75f);
        Assert.Same(first, Picture());
        // The second parry at 0.5 s resets alpha to 1, so 0.75 s later it is 0.25; without the
        // restart the overlay would be gone after 1.25 s.
        Assert.Equal(0.25f, first.color.a);
    }

    [Fact]
    public void NoCanvasOrAnOverlayThatWokeWithoutPicturesShowsNothing()
    {
        // Find skips inactive objects, so the first parry sees no canvas, and the second finds the
        // new bare canvas while the picture list is empty.
        canvas.SetActive(false);
        hud.AddPoints(1, "parry");
        GameObject bare = new GameObject("Canvas");
        var pictures = Plugin.CustomParryImages;
        Plugin.CustomParryImages = new();
        hud.AddPoints(1, "parry");
        Plugin.CustomParryImages = pictures;
        hud.AddPoints(1, "parry");
        Image shown = Picture();
        // The original canvas is restored so later tests find it again.
        bare.SetActive(false);
        canvas.SetActive(true);
        Assert.NotNull(bare.GetComponent<ParryScreenOverlay>());
        Assert.Null(shown);
    }
}
