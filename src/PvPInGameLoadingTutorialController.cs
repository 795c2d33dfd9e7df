/*
 * Builds a scripted PvP tutorial match against an AI opponent. It shows the loading screen and
 * stores a two-entry user list in PvPPlayManager: the local player, taking MyTurn and built from
 * stored user data, and a fixed opponent taking EnemyTurn. It then registers versus info in AI
 * mode, sets CURRENT_STAGE to 0, and one second later reports to the loading controller that the
 * opponent search is complete.
 */
using Common;
using System.Collections;
using UnityEngine;


public class PvPInGameLoadingTutorialController : MonoBehaviour
{
	void Awake()
	{
        // Runs in Awake, so it happens before Start assigns the play manager's userinfo.
        PvPPlayManager.Instance.temp();
	}

	void Start()
	{
		PvPGameLoadingContoller.Instance.Show ();

        PvPUserInfomations userinfo = new PvPUserInfomations();
        CostumeInfo selectCostume = UserInformationManager.GetSharedInstance().GetSelecetCostumeInfo();
        PvPUserInfo player = new PvPUserInfo();
        // `ulong.Parse` throws if the stored user index is not a plain number.
        player._idx = ulong.Parse(UserInformationManager.GetSharedInstance().GetUserIndex());
        player.turn = Common.Phase.MyTurn;
        player._costume = (ulong)UserInformationManager.GetSharedInstance().GetSelectCostume();
        player._maxHP = selectCostume.GetHP();
        player._nickname = UserInformationManager.GetSharedInstance().GetNickName();
        player._grade = 16;
        player._Rank = 599999;
        player._kakaoPicUrl = UserInformationManager.GetSharedInstance().GetNickName();
        player._comment = string.Empty;
        player._winCount = 0;

        // The player goes in at index 0 and the AI at index 1. The loop below reads both entries
        // by position.
        userinfo.info.Add(player);

        PvPUserInfo ai = new PvPUserInfo();
        // The opponent is built entirely from fixed literal values rather than from any stored
        // data.
        ai._idx = 92233720368547;
        ai.turn = Common.Phase.EnemyTurn;
        ai._costume = 0;
        ai._maxHP = 50;
        ai._nickname = "홍길동";
        ai._grade = 16;
        ai._Rank = 600000;
        ai._kakaoPicUrl = "???";
        ai._comment = string.Empty;
        ai._winCount = 0;

        userinfo.info.Add(ai);

        PvPPlayManager.Instance.userinfo = userinfo;
        VersusUser[] user = new VersusUser[2];
        for (int i = 0; i < 2; ++i)
        {
            // Each entry becomes a VersusUser with its idx as a string, its costume cast to int,
            // and a flag that is true only for the MyTurn entry: true for the player and false for
            // the AI.
            user[i] = new VersusUser(PvPPlayManager.Instance.userinfo.info[i]._idx.ToString(), (int)PvPPlayManager.Instance.userinfo.info[i]._costume,
                (PvPPlayManager.Instance.userinfo.info[i].turn == Common.Phase.MyTurn) ? true : false);
        }
        UserInformationManager.GetSharedInstance().SetVersusInfo(VersusMode.AI, user);
        DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, 0);

        StartCoroutine(DelayStart());
    }

    private IEnumerator DelayStart()
    {
        // Holds the loading screen for one second before signalling that the search is complete.
        yield return new WaitForSeconds(1.0f);
        PvPGameLoadingContoller.Instance.EnemySearchingComplete();
    }

    private void Update()
    {
    }
}
