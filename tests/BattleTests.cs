/*
 * These tests drive the game scene through a Play harness, using text commands such as wait, tap
 * and click, and check the rules of a battle. Each test builds a fresh Play, which restores the
 * static GlobalVar and SoundControl fields and gives the test its own save folder, so one test's
 * state cannot leak into the next. Sounds and other events are checked by counting exact printed
 * log lines. The Watch helper starts a battle with the hero's collider off and taps whenever he
 * sinks, collecting tagged objects over a span of game time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void StartButtonWobblesThenStartsOneBattle()
	{
		var p = new Play();
		// The start click at 1.1 s comes after the title has appeared. The second click 0.2 s
		// later must not start a second battle, so only one tap sound is logged.
		p.Do("wait 1.1", "click start", "wait 0.2", "click start");
		Assert.Equal(1, p.Count("sound tap"));
		Assert.Equal(0, p.Count("sound menuclose"));
		// The menu closes 0.4 s after the click, not at the click itself.
		p.Do("wait 0.4");
		Assert.Equal(1, p.Count("sound menuclose"));
		p.Do("wait 1.3");
		Assert.False(p.game.UItitle.activeSelf);
		// A full gauge shows 21 lit slots, which matches the 21 gas that a retry restores.
		Assert.Equal(21, p.game.UIgas.Count(s => s.gameObject.activeSelf));
		p.Do("wait 1.2");
		Assert.True(p.game.UIHints.activeSelf);
		Assert.Equal(new[] { "main" }, MenuTests.Music(p));
		p.Do("wait 1.2");
		Assert.InRange(p.hero.x, -1.5f, 0.5f);
		// Turning off the hero's component stops his control script, so no input can dismiss the
		// hints.
		p.scene.hero.enabled = false;
		p.Do("wait 1.8");
		Assert.True(p.game.UIHints.activeSelf);
		// Clicking start while the hints show only hides them; it adds no second menuclose sound.
		p.Do("wait 0.5", "click start", "wait 2");
		Assert.False(p.game.UIHints.activeSelf);
		Assert.Equal(1, p.Count("sound menuclose"));
	}

	[Fact]
	public void TapsSpendGasAndLiftOnceInAQuarterSecondAndSputterWithoutGas()
	{
		var p = new Play();
		p.Battle();
		var y = p.hero.y;
		// Both taps fall in the same quarter second, so gas drops only from 21 to 20 and only one
		// jump and one charge sound play.
		p.Do("tap", "tap", "wait 0.1");
		Assert.Equal(20, GlobalVar.MyGas);
		Assert.Equal((1, 1), (p.Count("sound jump"), p.Count("sound charge")));
		Assert.True(p.hero.y > y);
		Assert.True(p.scene.hero.Fire_ring[1].isPlaying && p.scene.hero.Par_Speed.isPlaying);
		Assert.True(p.scene.hero.animation.IsPlaying("double_charge"));
		// Waiting 0.3 s clears the quarter-second window. A tap on an empty gauge then plays
		// nogas, spends nothing and sets smoke emission to 30.
		GlobalVar.MyGas = 0;
		p.Do("wait 0.3", "tap");
		Assert.Equal((1, 0f), (p.Count("sound nogas"), GlobalVar.MyGas));
		Assert.Equal(30, p.scene.hero.Smoke[0].emissionRate);
	}

	[Fact]
	public void HeroStaysUnderTheTopAndDiesUnderTheBottom()
	{
		var p = new Play();
		p.Battle();
		var top = p.hero.y;
		for (int i = 0; i < 90; i++)
		{
			// This taps every ninth step of 0.01 s, about every 0.09 s for 0.9 s. That is enough
			// to push the hero against the ceiling, which the next assertion holds near 2.4 to
			// 2.7.
			p.Do(i % 9 == 0 ? "tap" : "wait 0.01");
			top = Math.Max(top, p.hero.y);
		}
		Assert.InRange(top, 2.4f, 2.7f);
		// The loop allows up to 1.5 s of falling and stops as soon as ifDead is set.
		for (int i = 0; i < 150 && !GlobalVar.ifDead; i++) p.Do("wait 0.01");
		Assert.InRange(p.hero.y, -3.5f, -3.2f);
		Assert.Equal((1, 1), (p.Count("sound hit"), p.Count("sound die")));
		Assert.True(p.scene.hero.animation.IsPlaying("die"));
		// After 1.6 s the die animation has given way to fall, and the face texture has changed.
		p.Do("wait 1.6");
		Assert.True(p.scene.hero.animation.IsPlaying("fall"));
		Assert.Equal("face5", p.scene.hero.FaceModel.renderer.material.mainTexture.name);
	}

	[Fact]
	public void DevilsComeFromTheRightAfterSevenSecondsAndThenEveryFiveLessTheLevel()
	{
		var p = new Play();
		// Watch also starts the battle, so time counts from the start of the battle. Up to 6.9 s
		// no devil appears, and the first one arrives in the 0.2 s window after that, at x between
		// 6 and 7.
		var seen = Watch(p, 7 - 0.1f);
		Assert.Empty(seen);
		seen = Watch(p, 0.2f);
		var first = Assert.Single(seen);
		Assert.InRange(first.transform.position.x, 6, 7);
		// No new devil appears during the next 4.4 s, and one new devil appears in the 0.3 s after
		// that. This puts the second spawn roughly 4.4 to 4.7 s after the first window closes.
		Assert.Empty(Watch(p, 4.65f - 0.25f).Except(seen));
		Assert.Single(Watch(p, 0.3f).Except(seen));
		Watch(p, 3);
		// Three seconds later the first devil has left the screen and been destroyed.
		Assert.DoesNotContain(first, Engine.objects);
	}

	[Fact]
	public void AtLevelTenAndOverDevilsStillComeEverySecondTintedAndBobbing()
	{
		var p = new Play();
		// A zero-length watch only starts the battle, so the level can be set before any devil
		// spawns.
		Watch(p, 0);
		GlobalVar.NowLevel = 12;
		// At level 12 the interval stops shrinking at one second. In 8.6 s the devils come at
		// about 7 s and 8 s, which makes exactly two.
		var seen = Watch(p, 7.1f + 1.5f);
		Assert.Equal(2, seen.Count);
		var devil = seen.Last();
		Assert.Equal("head1", devil.GetComponent<DevilControl>().HeadModel.renderer.material.mainTexture.name);
		var (x, y) = (devil.transform.position.x, devil.transform.position.y);
		p.Do("wait 0.1");
		// A level-12 devil covers more than 1.2 units in 0.1 s, and its height changes as it bobs.
		Assert.True(x - devil.transform.position.x > 1.2f);
		Assert.NotEqual(y, devil.transform.position.y);
	}

	[Fact]
	public void GasCansComeAfterTenSecondsRefillScoreAndRiseAway()
	{
		var p = new Play();
		Assert.Empty(Watch(p, 10 - 0.1f, "Gas"));
		Assert.Single(Watch(p, 0.2f, "Gas"));
		// Devils are cleared and the collider that Watch turned off is turned back on, so the only
		// thing the hero can touch is the new can.
		foreach (var devil in p.Tagged("Enemy")) UnityEngine.Object.Destroy(devil);
		p.scene.hero.collider.enabled = true;
		p.scene.hero.enabled = false;
		GlobalVar.MyGas = 5;
		var score = GlobalVar.MyScore;
		var can = (GameObject)UnityEngine.Object.Instantiate(p.game.Gas, p.hero, p.game.Gas.transform.rotation);
		p.Do("wait 0.01");
		// One can adds 10 gas (5 to 15) and 100 score. The range allows for score still counting
		// at 3 per second.
		Assert.Equal(15, GlobalVar.MyGas);
		Assert.InRange(GlobalVar.MyScore - score, 100, 101);
		Assert.Equal((1, 1), (p.Count("sound gas"), p.Count("sound getscore")));
		var y = can.transform.position.y;
		p.Do("wait 0.3");
		Assert.True(can.transform.position.y > y);
		// The gauge counts up over time instead of jumping: 6 to 8 slots are lit after 0.3 s and
		// all 15 after 0.9 s.
		Assert.InRange(p.game.UIgas.Count(s => s.gameObject.activeSelf), 6, 8);
		p.Do("wait 0.6");
		Assert.Equal(15, p.game.UIgas.Count(s => s.gameObject.activeSelf));
		Assert.DoesNotContain(can, Engine.objects);
		UnityEngine.Object.Instantiate(p.game.Gas, p.hero, p.game.Gas.transform.rotation);
		p.Do("wait 0.01");
		// A second can from 15 stops at the 21-gas cap instead of reaching 25.
		Assert.Equal(21, GlobalVar.MyGas);
	}

	[Fact]
	public void GasCanOnAnEmptyGaugeLightsItAgain()
	{
		var p = new Play();
		p.Battle();
		p.scene.hero.enabled = false;
		GlobalVar.MyGas = 0;
		p.Do("wait 0.1");
		UnityEngine.Object.Instantiate(p.game.Gas, p.hero, p.game.Gas.transform.rotation);
		p.Do("wait 0.9");
		// Starting from an empty gauge, a can relights 10 slots without any exception being
		// logged.
		Assert.Equal(10, p.game.UIgas.Count(s => s.gameObject.activeSelf));
		Assert.DoesNotContain(p.log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TouchingADevilKillsTheHeroAndTheWorldSlidesAway()
	{
		var p = new Play();
		p.Battle();
		// The devil is spawned right on the hero, so the collision happens within one step.
		var devil = (GameObject)UnityEngine.Object.Instantiate(p.game.Devils, p.hero, p.game.Devils.transform.rotation);
		p.Do("wait 0.01");
		Assert.True(GlobalVar.ifDead);
		Assert.Equal((1, 1), (p.Count("sound crash"), p.Count("sound die")));
		Assert.True(p.scene.hero.Boom.isPlaying && p.scene.hero.animation.IsPlaying("die"));
		Assert.Equal(30, p.scene.hero.Smoke[1].emissionRate);
		var (x, speed) = (devil.transform.position.x, GlobalVar.Speed);
		p.Do("wait 0.5");
		// After death the world keeps moving. The devil slides more than 3 units in 0.5 s while
		// Speed falls by about 3.
		Assert.True(x - devil.transform.position.x > 3);
		Assert.InRange(speed - GlobalVar.Speed, 2.9f, 3.3f);
	}

	[Fact]
	public void ScoreCountsThreeASecondAndALowGaugeWarnsOnce()
	{
		var p = new Play();
		p.Battle();
		var score = GlobalVar.MyScore;
		p.Do("wait 0.5");
		// Score grows 3 per second, so 0.5 s adds about 1.5.
		Assert.InRange(GlobalVar.MyScore - score, 1.45f, 1.65f);
		// The label shows the floored score padded to three digits, for example 1.5 becomes "001".
		Assert.Equal(Mathf.FloorToInt(GlobalVar.MyScore).ToString("000"), p.game.UIscore.text);
		GlobalVar.MyGas = 8;
		p.Do("wait 0.2");
		// A gauge of 8 triggers the low-gas warning: one sound, slots drawn with ui16 and a
		// flashing frame.
		Assert.Equal(1, p.Count("sound warning"));
		var lit = p.game.UIgas.Where(s => s.gameObject.activeSelf).ToList();
		Assert.Equal(8, lit.Count);
		Assert.All(lit, s => Assert.Equal("ui16", s.spriteName));
		Assert.True(p.game.UIgasFrame.GetComponent<TweenColor>().enabled);
		// At 9 the slots go back to ui17, the tween stops and the frame is reset to opaque white.
		GlobalVar.MyGas = 9;
		p.Do("wait 0.1");
		Assert.All(lit, s => Assert.Equal("ui17", s.spriteName));
		Assert.False(p.game.UIgasFrame.GetComponent<TweenColor>().enabled);
		Assert.Equal(new Color(1, 1, 1, 1), p.game.UIgasFrame.color);
	}

	/// <summary>Starts the battle (when it has not begun) and keeps the untouchable hero aloft for the seconds given after its start; returns the objects seen with the tag.</summary>
	static List<GameObject> Watch(Play p, float seconds, string tag = "Enemy")
	{
		if (!GlobalVar.ifGameStart)
		{
			// With the collider off, devils pass through the hero, so a watch can run for many
			// seconds without him dying.
			p.scene.hero.collider.enabled = false;
			p.Do("click start");
			while (!GlobalVar.ifGameStart) p.Do("wait 0.01");
		}
		var seen = new List<GameObject>();
		// Time.time is game time, which advances only through the wait and tap commands.
		var end = Time.time + seconds;
		while (Time.time < end)
		{
			// Tapping only while the hero is below zero keeps him on screen without hitting the
			// ceiling.
			p.Do(p.hero.y < 0 ? "tap" : "wait 0.01");
			// Except keeps each object once, even though it stays tagged across many steps.
			seen.AddRange(p.Tagged(tag).Except(seen));
		}
		return seen;
	}
}
