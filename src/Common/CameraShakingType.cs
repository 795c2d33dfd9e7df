namespace Common
{
	public enum CameraShakingType
	{
		ONLY_Y,
		ONLY_X,
		RANDOM,
	}
}
