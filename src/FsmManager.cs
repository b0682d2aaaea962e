/// <summary>
/// Keeps states in a fixed array in AddState order, ignoring adds past capacity, and runs one of
/// them at a time. ChangeState wraps the number by the array length (5 % 4 = 1), then calls the old
/// state's OnLeave and the new state's OnEnter. Update forwards only once some state is current.
/// </summary>
public class FsmManager
{
    FsmBase[] allState;
    sbyte stateIndex;
    sbyte curIndex;

    public FsmManager(byte stateCount)
    {
        allState = new FsmBase[stateCount];
        stateIndex = -1;
        curIndex = -1;
    }

    public void AddState(FsmBase state)
    {
        if (stateIndex < allState.Length - 1)
        {
            stateIndex++;
            allState[stateIndex] = state;
        }
    }

    public void ChangeState(sbyte stateNumber)
    {
        stateNumber = (sbyte)(stateNumber % allState.Length);
        if (curIndex != -1)
        {
            allState[curIndex].OnLeave();
        }
        curIndex = stateNumber;
        allState[curIndex].OnEnter();
    }

    public void Update()
    {
        if (curIndex != -1)
        {
            allState[curIndex].Update();
        }
    }
}
