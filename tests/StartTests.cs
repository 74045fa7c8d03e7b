/*
 * These tests cover the start of a scene: a black curtain, then the title and menuopen sound at
 * 1.1 s with title music; saved address, code and mail flag loaded into GlobalVar and the email
 * field; resetData removing the save file, even when the folder does not exist yet; and Escape
 * quitting.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleShowsAfterTheCurtainWhileTheHeroFliesTheTitlePath()
	{
		var p = new Play();
		Assert.True(p.game.UIblack.activeSelf);
		Assert.False(p.game.UItitle.activeSelf);
		Assert.Equal(new[] { "title" }, MenuTests.Music(p));
		p.Do("wait 1.1");
		Assert.True(p.game.UItitle.activeSelf);
		Assert.Equal(1, p.Count("sound menuopen"));
		Assert.InRange(Vector3.Distance(p.hero, p.scene.hero.TitlePath[4].position), 2, 3);
	}

	[Fact]
	public void SavedAddressCodeAndPendingMailLoadAtStart()
	{
		var p = new Play(save: new[] { "MailAddress=someone@player.example", "GotCode=2", "ifSendMail=2" });
		Assert.Equal(("someone@player.example", 2, 2), (GlobalVar.MailAddress, GlobalVar.GotCode, GlobalVar.ifSendMail));
		Assert.Equal("someone@player.example", p.game.EmailInput.defaultText);
		Assert.Equal("someone@player.example", p.game.LabelEmail.text);
	}

	[Fact]
	public void ResetDataDeletesTheSaveFileBeforeLoading()
	{
		var p = new Play(resetData: true, save: "MailAddress=someone@player.example");
		Assert.False(File.Exists(Path.Combine(p.data, "system.mhm")));
		// With no save left, the address falls back to "Enter Here".
		Assert.Equal("Enter Here", GlobalVar.MailAddress);
	}

	[Fact]
	public void ResetDataOnAFirstRunWithNoSaveFolderStillStarts()
	{
		// This folder path is random and never created, so the reset finds nothing to delete.
		var p = new Play(resetData: true, data: Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		Assert.True(p.game.UIblack.activeSelf);
		Assert.Equal(new[] { "title" }, MenuTests.Music(p));
	}

	[Fact]
	public void EscapeQuits()
	{
		var p = new Play();
		p.Do("wait 0.5");
		Assert.False(Engine.quit);
		p.Do("esc");
		Assert.True(Engine.quit);
	}
}
