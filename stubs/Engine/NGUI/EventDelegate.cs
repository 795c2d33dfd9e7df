// Stand-in for NGUI's EventDelegate: the callback type of tween finish handlers.
public class EventDelegate
{
	public delegate void Callback();
}
