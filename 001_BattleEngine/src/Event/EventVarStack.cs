/*
 * Stores nested frames of event variables in one 96-slot array: a SysSeparate label ends each
 * frame, Invalid marks unused slots, and _sp holds the first slot of the current frame.
 * GetNewPoint scans the frame from _sp for the label or else the first unused slot, and returns
 * null only if the array runs out.
 */
namespace BattleEngine.Event;

public class EventVarStack {
    private const int StackDepth = 96;

    private readonly EventVar[] _variables;
    private int _sp;

    public EventVarStack() {
        _variables = new EventVar[StackDepth];
        for (int i = 0; i < StackDepth; i++)
            _variables[i] = new EventVar();
        ToEmpty();
    }

    public bool IsEmpty() => _sp == 0;

    public void ToEmpty() {
        _sp = 0;
        for (int i = 0; i < StackDepth; i++)
            _variables[i].SetLabel(EventVarLabel.Invalid);
    }

    public void Push() {
        while (_sp < StackDepth) {
            if (_variables[_sp].GetLabel() == EventVarLabel.Invalid)
                break;
            _sp++;
        }
        // Push is refused near the end of the array. Example: from empty, Push writes the
        // separator at slot 0 and sets _sp to 1.
        if (_sp >= StackDepth - 1) return;
        _variables[_sp].SetLabel(EventVarLabel.SysSeparate);
        _sp++;
    }

    public void Pop() {
        if (_sp <= 0) return;
        int tmp = _sp;
        while (tmp < StackDepth && _variables[tmp].GetLabel() != EventVarLabel.Invalid) {
            _variables[tmp].SetLabel(EventVarLabel.Invalid);
            tmp++;
        }
        _sp--;
        _variables[_sp].SetLabel(EventVarLabel.Invalid);
        // Moves _sp back to just past the previous separator, or to 0 if there is none.
        while (_sp > 0) {
            _sp--;
            if (_variables[_sp].GetLabel() == EventVarLabel.SysSeparate) {
                _sp++;
                return;
            }
        }
    }

    public EventVar? GetNewPoint(EventVarLabel label) {
        int tmp = _sp;
        while (tmp < StackDepth) {
            if (_variables[tmp].GetLabel() == EventVarLabel.Invalid)
                break;
            if (_variables[tmp].GetLabel() == label)
                break;
            tmp++;
        }
        if (tmp >= StackDepth) return null;
        return _variables[tmp];
    }

    /// <summary>
    /// Returns the variable holding this label in the current frame, or null when it is not set.
    /// </summary>
    public EventVar? Find(EventVarLabel label) {
        EventVar? var = GetNewPoint(label);
        return var != null && var.GetLabel() == label ? var : null;
    }
}
