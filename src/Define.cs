public enum SceneType
{
	Loading,
	CI,
	Title,
	Prologue,
	Main,
	Cdn,
	Play,
	Pvp,
	PVPInGameTutorial,
	MapTestPlay,
	/// <summary>
	/// Max sits last, so its value equals the number of scenes before it (ten).
	/// </summary>
	Max,
}

public enum PvPTicketType
{
    NORMAL,
    GOLD,
    EVENT,
    HEART = NORMAL,
    NONE = NORMAL,
}

public enum PvEMatchType
{
    Match3,
    Match4,
    Match5,
    Cross,
}

/// <summary>
/// Levels start at 1, so Poor is 1 and God is 5; casting 0 gives no named level.
/// </summary>
public enum PVEAILevel : int
{
    Poor = 1,
    Normal,
    Smart,
    Genius,
    God,
}

#region Flow

public enum StageType
{
    /// <summary>
    /// Starts at 1, so AIPlay is 2 and zero names no stage type.
    /// </summary>
    Normal = 1,
    AIPlay,
}

public enum StageEventBuffType
{
	Roulette,
	Coin,
	Score,
	Clear,
	Retry,
	LongTimeStay,
	Wish,
	InfinityHeart,
	/// <summary>
	/// None is last (8), not zero, so a default-initialised field reads as Roulette.
	/// </summary>
	None,
}

/// <summary>
/// 보상응답에 입력 할 값
/// </summary>
public enum UserItemType
{
    COIN = 101,
    GEM = 201,
    /// <summary>
    /// Codes group by hundreds: coins 1xx, gems 2xx, items 3xx, costumes 4xx. Unnumbered items
    /// count on from BAT 301 to ALLSTACK 306, so HEALTH 307 continues that run.
    /// </summary>
    TOTALITEM = 300,
    /// <summary>
    /// 망치
    /// </summary>
    BAT = 301,
    /// <summary>
    /// 바람
    /// </summary>
    WIND,
    /// <summary>
    /// 망치(3개)
    /// </summary>
    MOVE3,
    /// <summary>
    /// 손
    /// </summary>
    HAND,
    /// <summary>
    /// 돼지
    /// </summary>
    PIG,
    /// <summary>
    /// 전체
    /// </summary>
    ALLSTACK,
    /// <summary>
    /// 하트회복
    /// </summary>
    HEALTH = 307,

    COSTUME = 400,
    /// <summary> 애니메이션 코스튬(잠금) </summary>
    COSTUME_1 = 401,
    /// <summary> 애니메이션 코스튬(사라짐) </summary>
    COSTUME_2 = 402,
    /// <summary> 애니메이션 코스튬(폭발) </summary>
    COSTUME_3 = 403,
    /// <summary> 애니메이션 코스튬(광속) </summary>
    COSTUME_4 = 404,
    HEART = 501,
    GATE = 601,
    REQUEST_HEART = 701,
    KEY = 801,
    TICKET = 901,
    GOLDTICKET = 1001,
    /// <summary>
    /// 초대보상
    /// </summary>
    Invitation = 1002,
    /// <summary>
    /// nat 출석보상
    /// </summary>
    Attend = 1003,
    /// <summary>
    /// 아무것도 아님
    /// </summary>
    None = 1004,
}


public enum MoneyType
{
    Heart,
    Star,
    Gem,
    Cash,
    Gold,
}
#endregion


#region Setting

/// <summary>
/// Values follow declaration order, so inserting a member renumbers every later one.
/// </summary>
public enum DefineType
{
    ALERT,
    SOUND_BGM,
    SOUND_SE,
    AGREE_TERMS_SHEET,
    GUEST_ID,
    UI_TUTORIAL,
    NOW_LOGIN,
    USER_COMMENT_TIME,
    PVP_WIN_COMMENT_TIME,
    CURRENT_STAGE,
    SELECT_ITEM,
    LAST_STAGE,
    IS_CONTINUE,
    PVP_REGION,
	TUTORIAL_ITEMCOMPLETE_KEY,
	STARTSTAGERANK,
	REVIEW,
	REVIEWDATE,
    FREEPUSHGACHA,
    COSTUMESHOP,
    PVPATTENDREWARD,
    PVPPLAYREWARD,
    PVPUSEITEMREWARD,
    ORIGINPVPATTENDCOUNT,
    ORIGINPVPPLAYCOUNT,
    ORIGINPVPUSEITEMCOUNT,
    PVPFIRSTLOGIN,
    COSTUMESHOPPUSHCOUNT,
    PVPINGAMETUTORIAL,
    PVPLOBBYTUTORIAL,
    PVPCURRENTSEASONINDEX,
    PACKAGETODAYPOPUP,
}

public enum TutorialTimingType
{
    None,
    MissionPopup,
    BackCard,
    Match4,
    Match5,
    Item,
	BonusTime,
	PVEAttack,
	PVEAttackEnd,
}

public enum VersusMode
{
    PVP,
    AI,
}
#endregion
