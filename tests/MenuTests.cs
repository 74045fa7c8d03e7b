/*
 * These tests check the menu and supporting behaviour: link buttons, the hint panel, sound copies
 * and repeat suppression, DestroySelf timing, delayed music switching, background scrolling,
 * screen fitting and the viewport camera. Music lists the names of the active BGM objects, and
 * other test classes use it too.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	public static string[] Music(Play p) => p.scene.sound.BGMs.Where(b => b.gameObject.activeSelf).Select(b => b.gameObject.name).ToArray();

	[Fact]
	public void LinkButtonsOpenTheirAddresses()
	{
		var p = new Play();
		foreach (var button in new[] { "store", "site", "facebook", "twitter", "instagram", "youtube", "soundcloud" })
			p.Do("click " + button);
		p.Do("wait 0.6");
		Assert.Equal(7, p.log.Count(l => l.StartsWith("open http")));
		Assert.Contains("open http://store.example/", p.log);
		Assert.Contains("open http://www.youtube.com/user/sampleartistmusic", p.log);
	}

	[Fact]
	public void HintButtonShowsAndHidesTheDetail()
	{
		var p = new Play();
		p.Do("click hint", "wait 0.6");
		Assert.True(p.game.UI_Hint_detail.activeSelf);
		p.Do("click hint", "wait 0.6");
		Assert.False(p.game.UI_Hint_detail.activeSelf);
	}

	[Fact]
	public void EachSoundPlaysOnACopyOfAudioManUnlessTheSameRepeatsTooSoon()
	{
		var p = new Play();
		// The hero is turned off so he plays no sounds of his own.
		p.scene.hero.gameObject.SetActive(false);
		SoundControl.PlaySound("gas");
		p.Do("wait 0.1");
		// A gas repeat 0.1 s after the first adds no line.
		SoundControl.PlaySound("gas");
		SoundControl.PlaySound("tap");
		p.Do("wait 0.3");
		// A tap repeated 0.3 s later with true as the second argument adds no line, yet a plain
		// tap right after does.
		SoundControl.PlaySound("tap", true);
		Assert.Equal((1, 1), (p.Count("sound gas"), p.Count("sound tap")));
		SoundControl.PlaySound("tap");
		Assert.Equal(2, p.Count("sound tap"));
		// The gas copy and both tap copies are still alive; 0.3 s later only one copy remains.
		Assert.Equal(3, Engine.objects.Count(o => o.name == "AudioMan(Clone)"));
		p.Do("wait 0.3");
		Assert.Equal(1, Engine.objects.Count(o => o.name == "AudioMan(Clone)"));
	}

	[Fact]
	public void DestroySelfWithoutAfterPlayedRemovesItsObjectAfterItsTime()
	{
		var p = new Play();
		var timed = new GameObject("timed").AddComponent<DestroySelf>();
		// The object is still present at 0.25 s and gone by 0.35 s.
		timed.AfterTime = 0.3f;
		p.Do("wait 0.25");
		Assert.Contains(timed.gameObject, Engine.objects);
		p.Do("wait 0.1");
		Assert.DoesNotContain(timed.gameObject, Engine.objects);
	}

	[Fact]
	public void MusicSwitchesAtTheNextTwentiethFrame()
	{
		var p = new Play();
		p.Do("wait 0.1");
		// The switch is requested at 0.1 s. Title music still plays at 0.4 s, and lose plays by
		// 0.8 s.
		SoundControl.SwitchBGM("lose");
		p.Do("wait 0.3");
		Assert.Equal(new[] { "title" }, Music(p));
		p.Do("wait 0.4");
		Assert.Equal(new[] { "lose" }, Music(p));
	}

	[Fact]
	public void BackgroundScrollsWithTheSpeedAndStartsAgainAfterAFullWidth()
	{
		var p = new Play();
		p.Do("wait 1");
		// The offset moves about 0.5 per second and wraps at 1: after 2.2 s it reaches 1.1, which
		// shows as about 0.1.
		Assert.InRange(p.scene.background.renderer.material.mainTextureOffset.x, 0.45f, 0.55f);
		p.Do("wait 1.2");
		Assert.InRange(p.scene.background.renderer.material.mainTextureOffset.x, 0, 0.15f);
	}

	[Fact]
	public void ScreenFitScalesToTheScreensAspect()
	{
		// A screen 1440 wide against the 960 default gives a scale of 1440 / 960 = 1.5. Screen is
		// static, so it is restored in finally.
		Screen.width = 1440;
		try
		{
			Assert.Equal(1.5f, new Play().scene.background.transform.localScale.x, 3);
		}
		finally
		{
			Screen.width = 960;
		}
	}

	[Fact]
	public void ViewportCameraCoversTheScreenAreaBetweenItsMarkers()
	{
		var p = new Play();
		var camera = p.scene.viewport.camera;
		// Values are rounded to four places so the float arrays compare exactly.
		float[] Seen() => new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height, camera.orthographicSize }.Select(v => MathF.Round(v, 4)).ToArray();
		Assert.Equal(new[] { 0.25f, 0.25f, 0.5f, 0.5f, 0.5f }, Seen());
		// Moving the bottom-right marker widens the rect to 0.75 by 0.75 at y 0 and sets the size
		// to 0.75. The change shows only after a step, hence the wait.
		p.scene.viewport.bottomRight.position = new Vector3(4.8f, -3.2f, 0);
		p.Do("wait 0.01");
		Assert.Equal(new[] { 0.25f, 0, 0.75f, 0.75f, 0.75f }, Seen());
	}
}
