/*
 * Input for playing a Waza effect: attack and defend positions, Waza, its type, TurnType,
 * PluralHitIndex and a sync flag.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventPlayWazaEffectDescription
{
    public PokePosition AtkPos = PokePosition.Null;
    public PokePosition DefPos = PokePosition.Null;
    public WazaNo Waza = WazaNo.Null;
    public PokeType WazaType = PokeType.Normal;
    public byte TurnType;
    public byte PluralHitIndex;
    public bool IsSyncEffect;
}
