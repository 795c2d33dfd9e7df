/// <summary>
/// Locked aliases None (0) and Finish aliases Give (2); Reward is 1.
/// </summary>
public enum DailyRewardState
{ 
    None,
    Reward,
    Give,
    Locked = None,
    Finish = Give,
}
