/// <summary>
/// 오른쪽/왼쪽 날라가느지 체크
/// </summary>
public enum FlipMode
{
	/// <summary>
	/// 오른쪽에서 왼쪽
	/// </summary>
	RightToLeft,
	/// <summary>
	/// 왼쪽에서 오른쪽
	/// </summary>
	LeftToRight,
}
