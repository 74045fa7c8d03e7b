// Starts the game: builds the scene with the inspector values a tester sets (--reset-data,
// --start-score N), then takes one typed command a line until the input ends or the game quits.
using System;
using System.Linq;
using UnityEngine;

int at = Array.IndexOf(args, "--start-score");
var scene = new Scene(args.Contains("--reset-data"), at >= 0 ? int.Parse(args[at + 1]) : 0);
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
	scene.Command(line);
