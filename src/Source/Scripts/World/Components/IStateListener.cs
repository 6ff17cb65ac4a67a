/// <summary>
/// Single OnStateChange callback for objects that react to state changes.
/// </summary>
public interface IStateListener 
{ 
	void OnStateChange();
}
