/*
 * Holds one labeled event variable: an int value plus a rewrite state that decides which later
 * changes it accepts. Each Set method writes the value, resets the multiplier bounds, address and
 * state, and so picks a mode: Free lets RewriteValue write any number of times, Once allows one
 * write and then becomes End, Lock and End refuse RewriteValue, and Mul accepts only MulValue. The
 * work object is written only by the constructor and SetWorkObject, so the later value setters
 * leave it in place.
 */
using System.Numerics;
using BattleEngine.Core.Math;

namespace BattleEngine.Event;

public class EventVar {
    private EventVarLabel _label;
    private EventVarRewriteState _rewriteState;
    private int _value;
    private Fx32 _mulMin;
    private Fx32 _mulMax;
    private ulong _address;
    private object? _workObject;

    public EventVar() {
        _label = EventVarLabel.Invalid;
        _rewriteState = EventVarRewriteState.Free;
        _value = 0;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = 0;
        _workObject = null;
    }

    public void SetLabel(EventVarLabel label) => _label = label;

    public void SetValue(int value) {
        _value = value;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = 0;
        _rewriteState = EventVarRewriteState.Free;
    }

    public void SetConstValue(int value) {
        _value = value;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = 0;
        _rewriteState = EventVarRewriteState.Lock;
    }

    public void SetRewriteOnceValue(int value) {
        _value = value;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = 0;
        _rewriteState = EventVarRewriteState.Once;
    }

    /// <summary>
    /// Returns whether the write happened. Example: after SetRewriteOnceValue(10), RewriteValue(20)
    /// returns true and moves the state to End, so RewriteValue(30) returns false and the value
    /// stays 20.
    /// </summary>
    public bool RewriteValue(int value) {
        if (_rewriteState == EventVarRewriteState.Free || _rewriteState == EventVarRewriteState.Once) {
            _value = value;
            if (_rewriteState == EventVarRewriteState.Once)
                _rewriteState = EventVarRewriteState.End;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets Once from any state, including Lock and Mul, which allows exactly one more
    /// RewriteValue.
    /// </summary>
    public void RecoveryRewriteOncePermission() => _rewriteState = EventVarRewriteState.Once;

    public void SetMulValue(int value, Fx32 min, Fx32 max) {
        _value = value;
        _mulMin = min;
        _mulMax = max;
        _address = 0;
        _rewriteState = EventVarRewriteState.Mul;
    }

    public void MulValue(Fx32 mulValue) {
        if (_rewriteState != EventVarRewriteState.Mul) return;
        Fx32 result = Fx32.Mul(new Fx32(_value), mulValue);
        // Bounds that are both zero raw mean no clamping; if either is nonzero, both are applied,
        // so a zero bound still clamps at zero.
        if (_mulMin.Raw != 0 || _mulMax.Raw != 0) {
            if (result.Raw < _mulMin.Raw) result = _mulMin;
            if (_mulMax.Raw < result.Raw) result = _mulMax;
        }
        _value = result.Raw;
    }

    public void SetAddress(ulong address) {
        _value = 0;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = address;
        _rewriteState = EventVarRewriteState.Free;
    }

    public EventVarLabel GetLabel() => _label;
    public int GetValue() => _value;
    public ulong GetAddress() => _address;

    public void SetWorkObject(object obj) {
        _value = 0;
        _mulMin = Fx32.Zero;
        _mulMax = Fx32.Zero;
        _address = 0;
        _workObject = obj;
        _rewriteState = EventVarRewriteState.Free;
    }

    /// <summary>
    /// Returns null when the stored object is not a T.
    /// </summary>
    public T? GetWorkObject<T>() where T : class => _workObject as T;
    /// <summary>
    /// Reads the variable of this label in the current frame of the stack this var holds as its
    /// work object (the launcher's EventWork). A label that is not set reads as 0.
    /// </summary>
    public int GetVar(EventVarLabel label) => (_workObject as EventVarStack)?.Find(label)?.GetValue() ?? 0;
    public object? GetWorkObjectRaw() => _workObject;
}
