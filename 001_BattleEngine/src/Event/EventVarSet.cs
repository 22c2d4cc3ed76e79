/*
 * Maps each label to at most one variable in a 128-slot table indexed by the label's numeric
 * value; labels at 128 or above read as null and are ignored when set.
 */
namespace BattleEngine.Event;

public class EventVarSet {
    private readonly EventVar?[] _variables = new EventVar?[128];

    public EventVarSet() {
        Clear();
    }

    public void Clear() {
        for (int i = 0; i < _variables.Length; i++)
            _variables[i] = null;
    }

    public EventVar? GetVariable(EventVarLabel label) {
        int index = (ushort)label;
        if (index >= _variables.Length) return null;
        return _variables[index];
    }

    public void SetVariable(EventVar var) {
        int index = (ushort)var.GetLabel();
        if (index >= _variables.Length) return;
        _variables[index] = var;
    }
}
