// The host of the game: starts Unity's stand-in loop at the scene "Start" and takes typed commands,
// one a line, as a person would click through the game. No game logic lives here.
//   press Type[#n].Method [args]   call a method of the n-th active component of that type (a button; an inactive one if none is active)
//   type NAME TEXT                 type TEXT into the input field on the object NAME
//   pointer down|move|up X Y       pointer input;  key NAME: a key press
//   wait SECONDS                   run the game for that long;  speed N: Time.timeScale
//   show [NAME]                    print the active objects (or one subtree)
//   quit
// Options: --prefs FILE (where PlayerPrefs are kept, for a second player on this machine).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Unlight.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--prefs") PlayerPrefs.FilePath = System.IO.Path.GetFullPath(args[i + 1]);

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            EngineHost.Start("Start");
            var console = new Commands(Console.Out);
            while (true)
            {
                if (console.Waiting)
                {
                    EngineHost.RunFor(console.WaitFor);
                    console.Waiting = false;
                    continue;
                }
                string line;
                if (lines.TryTake(out line, (int)(EngineHost.FrameInterval * 1000)))
                {
                    if (!console.Run(line)) break;
                }
                else if (lines.IsCompleted) break;
                EngineHost.Step();
            }
            EngineHost.Quit();
            return 0;
        }
    }
}
