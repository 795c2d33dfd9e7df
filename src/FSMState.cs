/// <summary>
/// One state of a finite state machine run by its owner T: Enter on entry, Execute each update,
/// Exit on leaving.
/// </summary>
public abstract class FSMState<T>
{
	public abstract void Enter(T m);

	public abstract void Execute(T m);

	public abstract void Exit(T m);
}
