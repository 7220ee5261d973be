// The start: does the engine's part for the title scene (scene 0) under the engine stand-in.
// It builds the "**DATABASE" object and the title scene's objects, runs frames, presses the keys
// typed on standard input, and prints each level load and what the title does. It ends when level
// 1 is asked for or input ends.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

static class Program
{
    static int Main()
    {
        Host.Log = Console.WriteLine;
        bool levelOneAsked = false;
        for (int level = 1; level <= 3; level++)
        {
            int index = level;
            Host.RegisterLevel(index, () =>
            {
                Console.WriteLine("level " + index + " loaded");
                if (index == 1) levelOneAsked = true;
            });
        }

        var database = new GameObject("**DATABASE");
        database.AddComponent<Database>();

        var fader = new GameObject("fader");
        fader.AddComponent<Renderer>().enabled = false;
        var title = fader.AddComponent<TitleAnimation>();
        title.myRenderer = fader.renderer;
        title.idleTime = 1;
        title.fadeType = true;
        title.startingAlpha = 0;
        title.loadSandbox = true;
        fader.AddComponent<TitleInit>();

        var musicObject = new GameObject("music");
        var music = musicObject.AddComponent<TitleMusic>();
        music.music = musicObject.AddComponent<AudioSource>();

        var typed = new ConcurrentQueue<int>();
        var reader = new Thread(() => { int c; while ((c = Console.In.Read()) >= 0) typed.Enqueue(c); typed.Enqueue(-1); });
        reader.IsBackground = true;
        reader.Start();

        bool musicPlaying = false;
        string pressed = null;
        while (!levelOneAsked)
        {
            if (pressed != null) { Host.KeyUp(pressed); pressed = null; }
            if (typed.TryDequeue(out int c))
            {
                if (c < 0) break;
                if (!char.IsWhiteSpace((char)c)) Host.KeyDown(pressed = ((char)c).ToString());
            }
            Host.Frame(0.02f);
            if (music.music.isPlaying && !musicPlaying) Console.WriteLine("music started");
            musicPlaying = music.music.isPlaying;
            Thread.Sleep(20);
        }
        return 0;
    }
}
