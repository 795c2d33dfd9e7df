/// <summary>
/// Index into FaceBookController's two API success flags.
/// </summary>
public enum COMMAPISUCCESS
{
	MYDATA = 0,
	MYFRINED = 1,
}
