// The program's start: the host's part only, as Unity does with the main scene. It builds the scene with
// GameManager and runs the stand-in's frame loop for --frames N frames (default 600) or until Application.Quit.
using System;
using UnityEngine;

int frames = 600;
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--frames") frames = int.Parse(args[i + 1]);

MainScene.Build();
FrameLoop.Run(frames);

Console.WriteLine($"{Time.frameCount} frames, screens: {string.Join(", ", GameManager.Ins.CURRENT_SCREENs)}");
if (FrameLoop.LastException != null)
{
    Console.WriteLine(FrameLoop.LastException);
    return 1;
}
return 0;
