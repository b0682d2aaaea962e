/// <summary>
/// State contract FsmManager calls: OnEnter, OnLeave, and per-tick Update.
/// </summary>
public abstract class FsmBase
{
    public abstract void OnEnter();
    public abstract void OnLeave();
    public abstract void Update();

}
