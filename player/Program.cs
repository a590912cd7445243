// The start: builds the scene, then plays it from commands read one a line (click, tap, wait, toggle, slide, screen,
// quit), running frames of 1/60 s. `dotnet run --project player [-- --data DIR] [--scene CanvasTest]`; see README.md.
using System;
using UnityEngine;

string scene = "Main";
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
    if (args[i] == "--scene") scene = args[i + 1];
}
EngineHost.SetScreen(480, 800, 160);
if (scene == "CanvasTest") LabScene.BuildCanvasTest();
else LabScene.Build();
Commands.Frames(30);
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    if (line != "" && !line.StartsWith("#")) Commands.Run(line);
}
EngineHost.Quit();
