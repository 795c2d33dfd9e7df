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
}
