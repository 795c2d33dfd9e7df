/// <summary>
/// Achievement keys numbered from 0: eleven Find entries, VIP tiers, PvP, roulette and attendance
/// milestones; AchieveType separates collecting from matching.
/// </summary>
public enum AchievementKey
{
    FindSoldier = 0,
    FindAlice,
    FindMouse,
    FindCat,
    FindHeartQueen,
    FindHatter,
    FindLarvaGrandpa,
    FindSnowWhite,
    FindFlamingo,
    FindMushroom,
    FindCinderella,
    VIP,
    VVIP,
    VVVIP,
    PVPStarter,
    PVPMania,
    PVPMaster,
    PVPWinner,
    RouletteBeginner,
    RouletteMania,
    Attend_2,
    Attend_7,
    Attend_15,
    Attend_30,
}

public enum AchieveType
{
    Collect,
    Matching,
}
