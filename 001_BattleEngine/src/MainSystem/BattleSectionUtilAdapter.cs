/*
 * Routes section calculations and free-fall checks to static SectionUtil and FreeFallHelper calls.
 * It supplies the main module and battle environment captured at construction. Damage parameters
 * arrive as the event-layer struct and are converted into the section-layer struct before the base
 * damage is computed. Friendship is read through the main module query.
 */
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.MainSystem;

/// <summary>
/// SectionUtil の機能を ISectionUtil インターフェースに適合させるアダプタ。
/// </summary>
public sealed class BattleSectionUtilAdapter : ISectionUtil, ISectionUtilQuery, IFreeFallChecker
{
    private readonly IMainModuleQuery _mainModule;
    private readonly BattleEnv.BattleEnv _battleEnv;

    public BattleSectionUtilAdapter(IMainModuleQuery mainModule, BattleEnv.BattleEnv battleEnv)
    {
        _mainModule = mainModule;
        _battleEnv = battleEnv;
    }

    public bool CheckMustHit(BattleUnit attacker, BattleUnit defender)
        => SectionUtil.CheckMustHit(_battleEnv, attacker, defender);

    /// <summary>
    /// Each field is cast to the narrower section type: level to byte, and power, attack and
    /// defense to ushort.
    /// </summary>
    public uint CalcBaseDamage(in Event.BaseDamageParams parms)
    {
        // Event.BaseDamageParams → Section.BaseDamageParams に変換
        var sectionParams = new Section.BaseDamageParams
        {
            WazaPower = (ushort)parms.WazaPower,
            AttackerLevel = (byte)parms.AtkLevel,
            AttackPower = (ushort)parms.AtkPower,
            DefensePower = (ushort)parms.DefGuard,
        };

        return SectionUtil.CalcBaseDamage(_mainModule, sectionParams);
    }

    public byte GetFriendship(BattleUnit poke)
        => _mainModule.GetPokeFriendship(_battleEnv, poke);

    /// <summary>
    /// These two checks use the env argument, not the stored _battleEnv, so the caller decides
    /// which environment is tested.
    /// </summary>
    public bool CheckShowdown(BattleEnv.BattleEnv env) => SectionUtil.CheckShowdown(env);
    public bool CheckSkipBattleAfterShowdown(BattleEnv.BattleEnv env) => SectionUtil.CheckSkipBattleAfterShowdown(env);
    public bool CheckFreeFallUserPoke(BattleUnit unit) => FreeFallHelper.CheckFreeFallUserPoke(unit);
    public bool CheckFreeFallPoke(BattleUnit unit) => FreeFallHelper.CheckFreeFallPoke(unit);

    /// <summary>
    /// The explicit interface member forwards to the public method, so ISectionUtil callers and
    /// direct callers share one path.
    /// </summary>
    uint ISectionUtil.CalcBaseDamage(in Event.BaseDamageParams parms) => CalcBaseDamage(in parms);
}
