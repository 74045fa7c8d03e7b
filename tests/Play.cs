using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's scene on fresh static state and its own save folder; keeps what it prints.</summary>
public class Play
{
	public readonly List<string> log = new List<string>();
	public readonly Scene scene;
	public readonly string data;
	static readonly (FieldInfo, object)[] statics = new[] { typeof(GlobalVar), typeof(SoundControl) }
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Select(f => (f, f.GetValue(null))).ToArray();

	/// <param name="save">lines of the save file to start with</param>
	public Play(int startScore = 0, bool resetData = false, string data = null, params string[] save)
	{
		this.data = data ?? Directory.CreateTempSubdirectory("game").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA", this.data);
		if (save.Length > 0) File.WriteAllLines(Path.Combine(this.data, "system.mhm"), save);
		foreach (var (field, value) in statics) field.SetValue(null, value);
		Engine.Print = line => { lock (log) log.Add(line); };
		scene = new Scene(resetData, startScore);
	}

	public GameControl game => scene.game;
	public Vector3 hero => scene.hero.transform.position;

	public void Do(params string[] commands)
	{
		foreach (var command in commands) scene.Command(command);
	}

	public int Count(string line)
	{
		lock (log) return log.Count(l => l == line);
	}

	public GameObject[] Tagged(string tag) => Engine.objects.Where(o => o.tag == tag).ToArray();

	/// <summary>Starts the battle and waits until the hero has flown to his place.</summary>
	public void Battle() => Do("click start", "wait 3.6");

	/// <summary>Lets the hero fall to the game over and the panel count up.</summary>
	public void Die() => Do("wait 8");
}
