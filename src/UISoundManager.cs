/*
 * Wraps AudioManager behind a lazily created singleton: the first GetShardInstance call registers
 * one background clip per BGMType under the enum's name, and later calls reuse that instance. The
 * playback, pause and loop methods pass the enum's integer value instead, and sound effects are
 * played by resource path per SoundType.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class UISoundManager
{
	public enum BGMType 
	{
		TitleScene = 0,
		MainScene,
		StageScene,
		PVPScene,
		PVEScene,
		PrologueScene,
		PVPMainScene,
		StageClear,
		StageFailed,
	}

	public enum SoundType 
	{
		Background = 0,
		Button,
		Popup,
		UseHeart,
	}

	private static UISoundManager _instance = null;

	public static UISoundManager GetShardInstance()
	{
		if (_instance == null)
		{
			_instance = new UISoundManager();
			InitBGM();
		}

		return _instance;
	}

	/// <summary>
	/// Several scenes share one clip path; only StageFailed is registered with the last argument
	/// false.
	/// </summary>
	private static void InitBGM()
	{
		Debug.Log("InitBGM");

		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/stage1", BGMType.TitleScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/stage1", BGMType.MainScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/ingame2", BGMType.StageScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/PVPingame2", BGMType.PVPScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/PVPingame2", BGMType.PVEScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/stage1", BGMType.PrologueScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/PVPlobby1", BGMType.PVPMainScene.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/Fts_bgm_levelclear", BGMType.StageClear.ToString(), true);
		AudioManager.GetSharedInstance().AddBgmAudioClip("Sounds/BGM/Fts_bgm_levefail", BGMType.StageFailed.ToString(), false);
	}

	/// <summary>
	/// Stops the current BGM before playing the chosen one; omitting type gives MainScene through
	/// the Optional and DefaultParameterValue attributes.
	/// </summary>
	public void PlayBackgroundMusic([Optional] [DefaultParameterValue (BGMType.MainScene)] BGMType type)
	{
		AudioManager.GetSharedInstance().StopBGM();
		AudioManager.GetSharedInstance().PlayBGM((int) type, 1f);
	}

	public void PauseBackgroundMusic([Optional] [DefaultParameterValue (BGMType.MainScene)] BGMType type)
	{
		AudioManager.GetSharedInstance().PauseBGM((int) type);
	}

	public void SetLoopBackgroundMusic(bool isLooping, [Optional] [DefaultParameterValue (BGMType.MainScene)] BGMType type)
	{
		AudioManager.GetSharedInstance().SetBGMLoop((int) type, isLooping);
	}

	public void MuteBgm(bool isMute)
	{
		AudioManager.GetSharedInstance().SetMute(isMute);
	}

	public void MuteSFX(bool isMute)
	{
		AudioManager.GetSharedInstance().SetSfxMute(isMute);
	}

	/// <summary>
	/// Only Button, Popup and UseHeart play a sound; Background does nothing here.
	/// </summary>
	public void PlayEffect(SoundType type)
	{
		if (type == SoundType.Button)
		{
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_btn", 1f);
		}
		else if (type == SoundType.Popup)
		{
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/resuseSE/Pmg_e_popup", 1f);
		}
		else if (type == SoundType.UseHeart)
		{
			AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/Pmg_e_heart", 1f);
		}
	}
}
