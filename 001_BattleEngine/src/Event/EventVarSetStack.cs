/*
 * Keeps 32 preallocated variable sets as stack frames. Push only moves the pointer and stops
 * silently at the top frame; frames are cleared when popped or by ToEmpty, so a newly entered
 * frame starts empty.
 */
namespace BattleEngine.Event;

public class EventVarSetStack {
    private const int StackSize = 32;

    private readonly EventVarSet[] _varSets;
    private int _stackPointer;

    public EventVarSetStack() {
        _varSets = new EventVarSet[StackSize];
        for (int i = 0; i < StackSize; i++)
            _varSets[i] = new EventVarSet();
        ToEmpty();
    }

    public EventVarSet GetCurrent() => _varSets[_stackPointer];

    public void Push() {
        if (_stackPointer >= StackSize - 1) return;
        _stackPointer++;
    }

    public void Pop() {
        if (_stackPointer <= 0) return;
        GetCurrent().Clear();
        _stackPointer--;
    }

    public void ToEmpty() {
        _stackPointer = 0;
        for (int i = 0; i < StackSize; i++)
            _varSets[i].Clear();
    }
}
