/// <summary>
/// Base for screen states: it holds a STATES tag and an async-loading flag, and handles events
/// through Trigger.
/// </summary>
public abstract class State
{
	public STATES state = STATES.Null;
	public bool asyncLoadingRequired = true;

	public abstract void Trigger( SM_EVENTS eventType );

}
