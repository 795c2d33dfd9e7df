using System.Collections.Generic;

/// <summary>
/// One match group found on the board: its cells, the root cell and the shape flags that
/// SetMatchingType and ProcessMatching read.
/// </summary>
public class MatchingInfo
{
	public List<CardPosition> _matchingPosition = new List<CardPosition>();
	public IntDimension2 _rootCtrlPosition = new IntDimension2();
	public int _rootCtrlStack;

	public bool _IsplusMatching;
	public bool _Is3Match;
	public bool _Is4Match;
	public bool _Is5Match;
	public bool _IsTMatch;
	public bool _IsWidth;
	public bool _IsHeith;
}
