// The start: builds the scene and plays it from commands read on standard input, one a line.
using System;

var commands = new Commands(GameScene.Load());
string line;
while (commands.Running && (line = Console.ReadLine()) != null)
    commands.Run(line);
if (!commands.Running)
    Console.WriteLine("The game is over.");
