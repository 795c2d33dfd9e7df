/*
 * Exercises the language popup through real clicks from a guest's map. OpenLanguagePopup reaches
 * it through the options menu. One test times the popup's close tween. The other picks Korean,
 * checks that text 63 changes, and checks that the choice survives a reset and reload. Its finally
 * block restores a fresh run.
 */
using UnityEngine;
using Xunit;

public class TextAndTweenTests
{
	const string Popup = "UI Root/Camera/UI_Setting_Language(Clone)";

	// After the first scene (the phone's bridges), a guest on the map opens the settings, then
	// the language popup, as the player does.
	static void OpenLanguagePopup()
	{
		GameRun.GuestOnTheMap(TextManager.ReLoad);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomLeft/Button_Option"));
		Driver.Step();
		Assert.True(Driver.Click("UI Root/Camera/UI_Setting(Clone)/TweenObject/Button_Language"));
		Driver.Step();
		Assert.NotNull(Driver.FindPath(Popup));
	}

	[Fact]
	public void TheLanguagePopupIsGoneOnceItsCloseTweenEnds()
	{
		OpenLanguagePopup();
		Assert.True(Driver.Click(Popup + "/TweenObject/Button_Close"));
		// At 0.2 s the popup still exists; by 0.5 s in total it must be destroyed.
		Driver.RunSeconds(0.2f);
		Assert.NotNull(Driver.FindPath(Popup));
		Driver.RunSeconds(0.3f);
		Assert.Null(Driver.FindPath(Popup));
	}

	[Fact]
	public void TheChosenLanguageChangesTheTextsAndOutlivesARestart()
	{
		try
		{
			OpenLanguagePopup();
			string english = StageTextScirptController.Instance.GetTextIndex(63);
			Assert.True(Driver.Click(Popup + "/TweenObject/Button_Korean"));
			string korean = StageTextScirptController.Instance.GetTextIndex(63);
			Assert.NotEqual(english, korean);
			// Picking a language reloads the map scene.
			Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewMapScene", 20));

			Driver.Reset();
			TextManager.ReLoad();
			Assert.Equal(SystemLanguage.Korean, TextManager.language);
			Assert.Equal(korean, StageTextScirptController.Instance.GetTextIndex(63));
		}
		finally
		{
			// Runs even when an assertion fails.
			GameRun.Fresh();
			TextManager.ReLoad();
		}
	}
}
