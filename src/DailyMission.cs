/*
 * Plain record of one daily mission's index, progress and reward state.
 */
using UnityEngine;

public class DailyMission  {
	public int index;
	public int progress;
	public DailyRewardState state;
}
