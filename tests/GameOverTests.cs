/*
 * These tests cover the end of a battle: falling off the screen, the final score and best score,
 * discount rewards earned by best score, the address form, and background mailing of a queued
 * code. Saved values are read back from system.mhm in the folder that Play names through
 * GAME_DATA. The mail tests rely on environment variables and poll the shared log with real
 * sleeps, because sending completes outside the command loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameOverTests
{
	/// <summary>
	/// This exact line is logged once per send attempt, so counting it gives the number of
	/// attempts.
	/// </summary>
	const string Sending = "=========Sending Mail==============";
	/// <summary>
	/// These save lines describe a pending mail for code level 1.
	/// </summary>
	static readonly string[] Queued = { "MailAddress=someone@player.example", "GotCode=1", "ifSendMail=1" };

	[Fact]
	public void FallingOffTheScreenEndsTheGameAndCountsUpScoreAndUnbeatenBest()
	{
		// The best score starts at 300, which one short fall cannot beat, so the panel keeps
		// "00300".
		var p = new Play(save: "bestScore=300");
		p.Battle();
		// The loop polls for up to 3 s of game time until the game-over panel opens.
		for (int i = 0; i < 300 && !p.game.UI_gameover.activeSelf; i++) p.Do("wait 0.01");
		Assert.True(p.hero.y < -6);
		Assert.Equal(1, p.Count("sound gameover"));
		Assert.True(p.game.UImLogo.animation.IsPlaying("logo_in"));
		// Seven seconds lets the score count-up finish and the lose music take over.
		p.Do("wait 7");
		Assert.Equal(new[] { "lose" }, MenuTests.Music(p));
		Assert.InRange(int.Parse(p.game.GameOverScore.text), GlobalVar.MyScore, GlobalVar.MyScore + 1);
		Assert.Equal("00300", p.game.GameOverBest.text);
		Assert.Equal(300, ES2.Load<float>("system.mhm?tag=bestScore"));
		Assert.False(p.game.UIreward.activeSelf);
	}

	[Theory]
	[InlineData(500, "5%", 1)]
	[InlineData(1000, "10%", 2)]
	[InlineData(5000, "15%", 3)]
	public void BestScoreEarnsItsDiscountOnceAcrossStarts(int startScore, string discount, int level)
	{
		var p = new Play(startScore);
		p.Battle();
		p.Die();
		Assert.True(ES2.Load<float>("system.mhm?tag=bestScore") > startScore);
		Assert.True(p.game.UIreward.activeSelf);
		Assert.Equal(discount, p.game.RewardLevel.text);
		Assert.Equal(level, ES2.Load<int>("system.mhm?tag=GotCode"));
		Assert.Equal(new[] { "win" }, MenuTests.Music(p));
		Assert.Equal(2, p.Count("sound tap"));
		// The second run reuses the same save folder. Its saved GotCode means a new best no longer
		// shows the reward.
		var again = new Play(startScore, data: p.data);
		again.Battle();
		again.Die();
		Assert.True(again.game.UI_gameover.activeSelf);
		Assert.False(again.game.UIreward.activeSelf);
	}

	[Theory]
	[InlineData("someone@player.example", true)]
	[InlineData("no-address", false)]
	public void OkSavesAnAddressAndQueuesTheEarnedCode(string typed, bool saved)
	{
		var p = new Play(save: "GotCode=2");
		p.game.UIreward.SetActive(true);
		// Wait 0.6 s lets the reward panel close. A valid address is saved and sets ifSendMail to
		// the earned code 2; an invalid one saves neither.
		p.Do("type " + typed, "click ok", "wait 0.6");
		Assert.False(p.game.UIreward.activeSelf);
		Assert.Equal(saved, ES2.Exists("system.mhm?tag=MailAddress"));
		Assert.Equal(saved, ES2.Exists("system.mhm?tag=ifSendMail") && ES2.Load<int>("system.mhm?tag=ifSendMail") == 2);
	}

	[Fact]
	public void QueuedCodeIsMailedToTheStoreAfterThreeSecondsAndTheQueueCleared()
	{
		var box = Environment.GetEnvironmentVariable("MAIL_DIR");
		// This test cannot run unless MAIL_DIR names a folder where the .eml files are written.
		Assert.True(box != null, "run the tests with stubs/with-mail-server");
		var p = new Play(save: Queued);
		// Nothing is sent before 3 s. The extra 0.2 s crosses that point.
		p.Do("wait 2.9");
		Assert.Equal(0, p.Count(Sending));
		p.Do("wait 0.2");
		// The loop waits up to 30 s of real time for the send to report success.
		for (int i = 0; i < 300 && p.Count("send success ") == 0; i++) Thread.Sleep(100);
		p.Do("wait 0.1");
		Assert.Equal(1, p.Count(Sending));
		// A successful send clears the queue, and the subject carries the code level and the saved
		// address.
		Assert.Equal(0, ES2.Load<int>("system.mhm?tag=ifSendMail"));
		var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(box, "*.eml")));
		Assert.Contains("To: info@store.example", mail);
		Assert.Contains("Subject: DiscountCode&Type:1&Email:someone@player.example", mail);
	}

	[Fact]
	public void SendingStopsAfterFourFailedAttempts()
	{
		var (host, port) = (Environment.GetEnvironmentVariable("SMTP_HOST"), Environment.GetEnvironmentVariable("SMTP_PORT"));
		// Nothing listens on port 9 of localhost, so every attempt fails.
		Environment.SetEnvironmentVariable("SMTP_HOST", "localhost");
		Environment.SetEnvironmentVariable("SMTP_PORT", "9");
		try
		{
			var p = new Play(save: Queued);
			for (int i = 0; i < 300 && p.Count("Error !!") < 4; i++)
			{
				p.Do("wait 0.1");
				Thread.Sleep(50);
			}
			// The extra real and game time would reveal a fifth attempt if one were made.
			Thread.Sleep(500);
			p.Do("wait 1");
			Assert.Equal(4, p.Count(Sending));
			// After the failures the queue flag stays at 1, so the mail is still pending.
			Assert.Equal(1, GlobalVar.ifSendMail);
		}
		finally
		{
			// The original SMTP settings are restored even when an assertion fails.
			Environment.SetEnvironmentVariable("SMTP_HOST", host);
			Environment.SetEnvironmentVariable("SMTP_PORT", port);
		}
	}

	[Fact]
	public void RetryStartsANewBattleOnlyFromTheGameOverPanelWithoutTheReward()
	{
		var p = new Play();
		p.Battle();
		p.Die();
		// Retry does nothing while the reward panel is open.
		p.game.UIreward.SetActive(true);
		p.Do("click retry", "wait 1");
		Assert.True(p.game.UI_gameover.activeSelf);
		p.game.UIreward.SetActive(false);
		p.Do("click retry", "wait 1");
		Assert.False(p.game.UI_gameover.activeSelf);
		// One menuclose sound comes from start and one from the retry that worked. Gas, score,
		// level, speed and hero height then return to their starting values.
		Assert.Equal(2, p.Count("sound menuclose"));
		Assert.False(GlobalVar.ifDead);
		Assert.Equal(21, GlobalVar.MyGas);
		Assert.InRange(GlobalVar.MyScore, 0, 1);
		Assert.InRange(GlobalVar.NowLevel, 0, 0.01f);
		Assert.InRange(GlobalVar.Speed, 5, 7);
		Assert.InRange(p.hero.y, 1.9f, 2.1f);
	}
}
