using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
	// The start as the README gives it: the logo, the prologue on a first run, then the title.
	[Fact]
	public void TheStartGoesFromTheLogoThroughThePrologueToTheTitle()
	{
		string data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["GAME_DATA_DIR"] = data;
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write("until 3.Prologue_New 10\nclick Canvas/Button_Skip\nuntil NewTitleScene 20\ntree UI Root/Camera\nquit\n");
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			Assert.True(host.WaitForExit(60000));
			Assert.Contains("scene 3.Prologue_New", output);
			Assert.Contains("scene NewTitleScene", output);
			Assert.Contains("GamePlay", output);
		}
		Directory.Delete(data, true);
	}

	// The prologue paged with Next: each press turns the book, so the sixth page shows Start in
	// place of Next, and Start leads to the title. Each page shows its text, not its key.
	[Fact]
	public void PagingThePrologueWithNextReachesStartAndTheTitle()
	{
		GameRun.Fresh();
		Driver.LoadScene("3.Prologue_New");
		for (int i = 1; i <= 6; i++)
		{
			string text = Driver.FindPath("Canvas/Book/Page" + i + "/Text").GetComponent<UnityEngine.UI.Text>().text;
			Assert.NotEmpty(text);
			Assert.NotEqual("INTRO_0" + i, text);
		}
		for (int i = 0; i < 5; i++)
		{
			Assert.True(Driver.Click("Canvas/Button_Next"));
			Driver.RunSeconds(1.2f);
		}
		Assert.False(Driver.FindPath("Canvas/Button_Next").activeSelf);
		Assert.True(Driver.Click("Canvas/Button_Start"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewTitleScene", 20));
	}

	// The legacy title's content check: a file whose MD5 matches is kept, a missing and a changed
	// one are downloaded from the web stand-in and checked; then the device-id sign-in goes on.
	[Fact]
	public void TheLegacyTitleKeepsAMatchingContentFileAndDownloadsTheOthers()
	{
		GameRun.Fresh();
		string served = Path.Combine(AppContext.BaseDirectory, "dlc");
		string kept = Path.Combine(GameRun.DataDir, "UI.unity3d");
		File.Copy(Path.Combine(served, "UI.unity3d"), kept);
		DateTime written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		File.SetLastWriteTimeUtc(kept, written);
		File.WriteAllText(Path.Combine(GameRun.DataDir, "StageBg.unity3d"), "changed");
		Driver.LoadScene("TitleScene");
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "3.Prologue", 30));
		Assert.Equal(written, File.GetLastWriteTimeUtc(kept));
		foreach (string name in new[] { "Character", "StageBg" })
			Assert.Equal(File.ReadAllBytes(Path.Combine(served, name + ".unity3d")), File.ReadAllBytes(Path.Combine(GameRun.DataDir, name + ".unity3d")));
	}
}
