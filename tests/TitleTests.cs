/*
 * Checks the title scene's parts on their own: the fade that leads to the menu, delayed music, a
 * key that wipes saves, and textures loaded by name. Each test builds bare GameObjects with the
 * component under test, advances time with Host.Seconds or Host.Frame, and reads the result from
 * renderers, audio sources, PlayerPrefs or the levels Host has loaded.
 */
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void FadeEndsInLoadingTheMenu()
    {
        Host.Reset();
        Host.RegisterLevel(1, () => { });
        var fader = new GameObject("fader");
        var title = fader.AddComponent<TitleAnimation>();
        title.myRenderer = fader.AddComponent<Renderer>();
        title.myRenderer.enabled = false;
        title.idleTime = 0.5f;
        title.fadeType = true;
        title.startingAlpha = 0;
        title.loadSandbox = true;

        // The renderer stays hidden for the 0.5 second idle time and appears by 0.6 seconds; the
        // menu level is loaded by about 1.8 seconds.
        Host.Seconds(0.4f);
        Assert.False(title.myRenderer.enabled);
        Host.Seconds(0.2f);
        Assert.True(title.myRenderer.enabled);
        Assert.Empty(Host.LevelsLoaded);
        Host.Seconds(1.2f);
        Assert.Equal(new[] { 1 }, Host.LevelsLoaded);
    }

    [Fact]
    public void MusicStartsAfterWakeOnlyWhenEnabled()
    {
        foreach (bool enabled in new[] { true, false })
        {
            Host.Reset();
            new GameObject("**DATABASE").AddComponent<Database>().musicEnabled = enabled;
            var go = new GameObject("music");
            var source = go.AddComponent<AudioSource>();
            go.AddComponent<TitleMusic>().music = source;

            // Music has not started by 0.6 seconds; by 0.8 seconds it is playing only if the
            // database allows music.
            Host.Seconds(0.6f);
            Assert.False(source.isPlaying);
            Host.Seconds(0.2f);
            Assert.Equal(enabled, source.isPlaying);
        }
    }

    [Fact]
    public void KeyAClearsTheThreeSaveSlots()
    {
        Host.Reset();
        for (int slot = 1; slot <= 4; slot++)
            PlayerPrefs.SetInt(slot + "saveExists", 1);
        new GameObject("title").AddComponent<TitleInit>();
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("1saveExists"));

        Host.KeyDown("a");
        Host.Frame();
        Host.KeyUp("a");
        for (int slot = 1; slot <= 3; slot++)
            Assert.Equal(0, PlayerPrefs.GetInt(slot + "saveExists"));
        Assert.Equal(1, PlayerPrefs.GetInt("4saveExists"));
    }

    [Fact]
    public void DynamicTextureLoadsItsTextureAndRemovesItself()
    {
        foreach (bool shared in new[] { true, false })
        {
            Host.Reset();
            var texture = new Texture();
            Host.RegisterResource("DynamicTextures/sky", texture);
            var go = new GameObject("backdrop");
            var renderer = go.AddComponent<Renderer>();
            renderer.enabled = false;
            Host.Scene(() =>
            {
                var dynamic = go.AddComponent<DynamicTexture>();
                dynamic.textureName = "sky";
                dynamic.shared = shared;
            });

            Host.Frame();
            Assert.Same(texture, renderer.material.mainTexture);
            Assert.True(renderer.enabled);
            // The texture is applied and the renderer enabled whether or not it is shared, and the
            // component then removes itself, so GetComponent finds nothing.
            Assert.False(go.GetComponent<DynamicTexture>());
        }
    }
}
