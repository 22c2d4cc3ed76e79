/*
 * Defines a replaceable log sink and a mutable battle-unit record that implements the unit
 * source-parameter interfaces for one creature. Create reads species data from a DataRegistry,
 * fills base stats and effort yields, sets every IV to 31, picks an ability, calls CalcStats, and
 * then loads up to four moves with their base PP. CalcStats derives MaxHp and the five other stats
 * from BaseStats, IVs, EVs, Level and Nature. SetExp reruns CalcStats when a new experience total
 * moves the level. The interface getters and setters read and write the same properties and
 * arrays, and Clone copies each array element into a new instance.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Data.Loaders;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor
{
    /// <summary>
    /// ログ出力先のプロシージャを差し替え可能にする静的クラス。
    /// </summary>
    public static class BattleLog
    {
        /// <summary>
        /// ログ出力先。null の場合は何も出力しない。
        /// エンジン起動時に設定する。
        /// </summary>
        public static System.Action<string>? Log { get; set; }

        /// <summary>ログ出力。Log が null の場合は何もしない。</summary>
        public static void Print(string msg) => Log?.Invoke(msg);

    }
    /// <summary>
    /// 個体データ。IDaldedorSourceParameter の具体実装。
    /// DataRegistry から種族・技情報を取得して生成する。
    /// </summary>
    public sealed class DaldedorSource : IDaldedorSourceParameter, IUnitSourceParameter
    {
        // -------------------------------------------------------
        // IdentifierInterface 相当
        // -------------------------------------------------------
        public DevNo   Species   { get; set; }
        /// <summary>
        /// Create always sets FormNo.None. ChangeForm only rewrites this value, so stats, types and
        /// weight are not recomputed from it.
        /// </summary>
        public FormNo  Form      { get; set; }

        // -------------------------------------------------------
        // UnitInterface 相当
        // -------------------------------------------------------
        public byte    Level     { get; set; } = 50;

        // CalculatorInterface 相当
        public uint    Experience { get; set; }   // 0 = 無効値扱い

        /// <summary>
        /// Written only by CalcStats and Clone, and mirrored into Stats[0].
        /// </summary>
        public uint    MaxHp     { get; private set; }
        /// <summary>
        /// Setting this property directly skips the MaxHp clamp that SetHp and RecoverHp apply.
        /// </summary>
        public uint    CurrentHp { get; set; }

        /// <summary>
        /// Index 0 equals MaxHp and indexes 1–5 hold the nature-adjusted stats. The order matches
        /// BaseStats, IVs and EVs and the StatId casts used by GetPower.
        /// </summary>
        public uint[] Stats     { get; } = new uint[6]; // Hp,Atk,Def,SpAtk,SpDef,Agi

        // IdentifierInterface 相当
        public PokeType Type1    { get; set; }
        public PokeType Type2    { get; set; }
        public Sex      Gender   { get; set; } = Sex.Male;
        public Seikaku  Nature   { get; set; } = Seikaku.Hardy;
        public TokuseiNo Ability { get; set; }
        public ushort   HeldItem { get; set; }
        public ushort   Weight100g { get; set; }
        public uint     Friendship { get; set; } = 70;
        public uint     GiveExp    { get; set; } = 64; // 獲得経験値の基礎値

        // 必要経験値計算の差し替え（null の場合は Level^3）
        public Func<byte, uint>? MinExpOverride { get; set; }

        // StaticData 相当（BASE_POWER）
        public byte[] BaseStats { get; } = new byte[6]; // hp, attack, defense, sp_attack, sp_defense, agility

        // TalentData（Native Talent = IV）
        public uint[] IVs { get; } = new uint[6];

        // EffortData
        public uint[] EVs { get; } = new uint[6];

        // GiveEffortValue（SpeciesGiveEffortValueTable）
        public byte[] GiveEffort { get; } = new byte[6];

        // 技情報
        public WazaNo[] Moves   { get; } = new WazaNo[4];
        public byte[]   PP      { get; } = new byte[4];
        public byte[]   MaxPP   { get; } = new byte[4];
        public byte[]   PPUpCount { get; } = new byte[4];

        // 状態異常
        public PokeSick Sick { get; set; } = PokeSick.None;

        // 名前
        public string Name     { get; set; } = string.Empty;
        public string NickName { get; set; } = string.Empty;

        /// <summary>
        /// 種族・技データから個体を生成するファクトリメソッド。
        /// </summary>
        public static DaldedorSource Create(
            DataRegistry     registry,
            DevNo            species,
            byte             level,
            WazaNo[]         moves,
            Seikaku          nature   = Seikaku.Hardy,
            TokuseiNo        ability  = TokuseiNo.Null,
            ushort           heldItem = 0)
        {
            // Always reads the base-form entry, whatever form is set later.
            var pj = registry.GetPersonal(species, FormNo.None);
            // Experience is left at 0, which SetExp treats as no value, and the EVs stay 0. The
            // species name fills both Name and NickName.
            var ps = new DaldedorSource
            {
                Species    = species,
                Form       = FormNo.None,
                Level      = level,
                Nature     = nature,
                HeldItem   = heldItem,
                Name       = pj.MonsName,
                NickName   = pj.MonsName,
                Type1      = (PokeType)pj.Type1,
                Type2      = (PokeType)pj.Type2,
                Weight100g = (ushort)pj.Weight100g,
                GiveExp    = (uint)pj.Exp,
            };

            // 種族値（BaseStats）
            ps.BaseStats[0] = (byte)pj.BasicHp;
            ps.BaseStats[1] = (byte)pj.BasicAtk;
            ps.BaseStats[2] = (byte)pj.BasicDef;
            ps.BaseStats[3] = (byte)pj.BasicSpatk;
            ps.BaseStats[4] = (byte)pj.BasicSpdef;
            ps.BaseStats[5] = (byte)pj.BasicAgi;

            // GiveEffort
            ps.GiveEffort[0] = (byte)pj.ExpHp;
            ps.GiveEffort[1] = (byte)pj.ExpAtk;
            ps.GiveEffort[2] = (byte)pj.ExpDef;
            ps.GiveEffort[3] = (byte)pj.ExpSpatk;
            ps.GiveEffort[4] = (byte)pj.ExpSpdef;
            ps.GiveEffort[5] = (byte)pj.ExpAgi;

            // 固体値（デフォルト 31）
            for (int i = 0; i < 6; i++) ps.IVs[i] = 31;

            // 特性（デフォルトは personal[0]）
            if (ability == TokuseiNo.Null)
                ps.Ability = (TokuseiNo)(ushort)pj.Tokusei1;
            else
                ps.Ability = ability;

            // 能力値計算
            ps.CalcStats();

            // 技設定
            for (int i = 0; i < Math.Min(moves.Length, 4); i++)
            {
                // The slot is written even for WazaNo.Null, whose PP and MaxPP keep their default
                // 0. Entries past the fourth are ignored.
                ps.Moves[i] = moves[i];
                if (moves[i] != WazaNo.Null)
                {
                    // BasePP is narrowed to a byte and used for both current and maximum PP.
                    var waza = registry.GetWaza(moves[i]);
                    byte bp = (byte)waza.BasePP;
                    ps.PP[i]    = bp;
                    ps.MaxPP[i] = bp;
                }
            }

            return ps;
        }

        /// <summary>
        /// 能力値計算。
        /// </summary>
        public void CalcStats()
        {
            // HP
            uint baseHp = BaseStats[0];
            uint iv     = IVs[0];
            uint ev     = EVs[0];
            // Integer arithmetic truncates at each division. Example: base 100, IV 31, EV 0, level
            // 50 gives (200+31)*50/100 = 115, then 115+50+10 = 175.
            MaxHp = (2 * baseHp + iv + ev / 4) * Level / 100 + Level + 10;
            // Refills HP. A caller that must keep damage has to save CurrentHp and restore it
            // afterward, as SetExp does.
            CurrentHp = MaxHp;
            Stats[0] = MaxHp;

            // HP 以外
            for (int i = 1; i < 6; i++)
            {
                uint bp = BaseStats[i];
                uint ip = IVs[i];
                uint ep = EVs[i];
                // With the same inputs, a non-HP stat is 115+5 = 120.
                uint stat = (2 * bp + ip + ep / 4) * Level / 100 + 5;
                double nature = GetNatureModifier(Nature, (StatId)i);
                // The product is truncated. With 120, a boosting nature gives 132 and a hindering
                // one gives 108.
                Stats[i] = (uint)(stat * nature);
            }
        }

        /// <summary>
        /// The nature's numeric value picks the boosted stat index (n/5+1) and the lowered one
        /// (n%5+1). Example: n=1 boosts index 1 and lowers index 2. HP (index 0) never matches,
        /// because both results are at least 1.
        /// </summary>
        private static double GetNatureModifier(Seikaku nature, StatId stat)
        {
            int n = (int)nature;
            // The values with n%6 == 0 are exactly those where the boosted and lowered indexes
            // coincide (0, 6, 12, 18, 24), so they are neutral.
            if (n % 6 == 0) return 1.0; // 5つ中立
            int plus  = n / 5 + 1;
            int minus = n % 5 + 1;
            if ((int)stat == plus)  return 1.1;
            if ((int)stat == minus) return 0.9;
            return 1.0;
        }

        // -------------------------------------------------------
        // IDaldedorSourceParameter.GetTypeHash を追加
        // -------------------------------------------------------
        public ulong GetTypeHash() => 0x504F_4B45_5041_5241UL; // "POKEPARA"

        // -------------------------------------------------------
        // IUnitPowerParameter
        // -------------------------------------------------------
        public uint GetPower(StatId id) => Stats[(int)id];

        // -------------------------------------------------------
        // IUnitHpParameter
        // -------------------------------------------------------
        public uint GetMaxHp()        => MaxHp;
        public uint GetHp()           => CurrentHp;
        /// <summary>
        /// Values above MaxHp are stored as MaxHp.
        /// </summary>
        public void SetHp(uint value) => CurrentHp = Math.Min(value, MaxHp);
        /// <summary>
        /// Healing is capped at MaxHp.
        /// </summary>
        public void RecoverHp(uint value) => CurrentHp = Math.Min(CurrentHp + value, MaxHp);
        public bool IsHpZero()        => CurrentHp == 0;

        // -------------------------------------------------------
        // IUnitSickParameter
        // -------------------------------------------------------
        public PokeSick GetSick()              => Sick;
        public void     SetSick(PokeSick sick) => Sick = sick;

        // -------------------------------------------------------
        // IUnitLevelParameter
        // -------------------------------------------------------
        public uint GetLevel()
        {
            return Level; // 実レベルを返す
        }

        // -------------------------------------------------------
        // ICalculatorInterface
        // -------------------------------------------------------
        public uint GetExp()         => Experience;
        public void SetExp(uint value)
        {
            // The total is stored even when it is 0. Only the level recalculation is skipped.
            Experience = value;
            if (Experience == 0) return;
            // 経験値から Level を再計算し、変化した場合はステータスを再計算
            byte newLevel = Level; // 現在値をデフォルトに
            // The search starts at the current level, so a smaller total never lowers Level. At
            // level 100 or above the loop does not run.
            for (byte lv = Level; lv < 100; lv++)
            {
                uint nextLimit = GetMinExp((byte)(lv + 1));
                // With the default cube curve, Level 50 and Experience 140608:
                // GetMinExp(51)=132651 and GetMinExp(52)=140608 are both reached, but
                // GetMinExp(53)=148877 is not, so the level becomes 52.
                if (Experience < nextLimit) { newLevel = lv; break; }
                // Reaching GetMinExp(100) in the last iteration caps the level at 100.
                if (lv == 99) newLevel = 100;
            }
            if (newLevel != Level)
            {
                uint oldHp     = CurrentHp;
                Level = newLevel;
                CalcStats();
                // Keeps the damage taken, since CalcStats refilled HP.
                CurrentHp = oldHp; // 現在 HP は変えない
            }
        }
        public uint GetGiveExp()     => GiveExp;
        /// <summary>種族値を返す。</summary>
        public byte GetBasicPower(StatId powerId) => BaseStats[(int)powerId];

        /// <summary>IV（固体値）を返す。</summary>
        public uint GetNativeTalentPower(StatId powerId) => IVs[(int)powerId];

        /// <summary>努力値を返す。</summary>
        public uint GetEffortPower(StatId powerId) => EVs[(int)powerId];

        /// <summary>努力値を設定する。</summary>
        public void ChangeEffortPower(StatId powerId, uint value) => EVs[(int)powerId] = value;

        // -------------------------------------------------------
        // IUnitWazaParameter
        // -------------------------------------------------------
        public WazaNo GetWazaNo(byte index)           => index < 4 ? Moves[index] : WazaNo.Null;
        /// <summary>
        /// Indexes 4 and above are ignored by the setters and read as Null or 0 by the getters.
        /// </summary>
        public void   SetWaza(byte index, WazaNo wazaNo) { if (index < 4) Moves[index] = wazaNo; }
        public byte   GetWazaPP(byte index)            => index < 4 ? PP[index]       : (byte)0;
        public byte   GetWazaMaxPP(byte index)         => index < 4 ? MaxPP[index]    : (byte)0;
        public void   SetWazaPP(byte index, byte value)    { if (index < 4) PP[index] = value; }
        public byte   GetWazaPPUpCount(byte index)     => index < 4 ? PPUpCount[index] : (byte)0;
        public void   SetWazaPPUpCount(byte index, byte value) { if (index < 4) PPUpCount[index] = value; }

        // -------------------------------------------------------
        // IUnitSourceParameter
        // -------------------------------------------------------
        public Sex GetSex()                             => Gender;
        public Seikaku GetSeikaku()                     => Nature;
        public TokuseiNo GetTokuseiNo()                 => Ability;
        public void SetFriendship(uint value)           => Friendship = value;
        public uint GetFriendship()                     => Friendship;
        /// <summary>
        /// Returns false for every check type.
        /// </summary>
        public bool IsEgg(EggCheckType type)            => false; // Phase 1 では常に false
        public ushort GetItem()                         => HeldItem;
        public void   SetItem(ushort itemNo)            => HeldItem = itemNo;
        public PokeType GetType1()                      => Type1;
        public PokeType GetType2()                      => Type2;
        public ushort GetWeight100g()                   => Weight100g;
        public bool HavePokerusUntilNow()               => false;
        public string GetName()                         => Name;
        public string GetNickName()                     => NickName;

        /// <summary>
        /// The object initializer can set MaxHp because the private setter is accessible inside the
        /// class.
        /// </summary>
        public IUnitSourceParameter Clone()
        {
            var copy = new DaldedorSource
            {
                Species    = Species,
                Form       = Form,
                Level      = Level,
                Experience = Experience,
                MaxHp      = MaxHp,
                CurrentHp  = CurrentHp,
                Type1      = Type1,
                Type2      = Type2,
                Gender     = Gender,
                Nature     = Nature,
                Ability    = Ability,
                HeldItem   = HeldItem,
                Weight100g = Weight100g,
                Friendship    = Friendship,
                GiveExp       = GiveExp,
                Sick          = Sick,
                Name          = Name,
                NickName      = NickName,
                MinExpOverride = MinExpOverride,
            };
            // The copy owns separate arrays, so changing its PP or stats leaves the original
            // unchanged. MinExpOverride is copied as the same delegate reference.
            Array.Copy(Stats,       copy.Stats,       6);
            Array.Copy(BaseStats,   copy.BaseStats,   6);
            Array.Copy(IVs,         copy.IVs,         6);
            Array.Copy(EVs,         copy.EVs,         6);
            Array.Copy(GiveEffort,  copy.GiveEffort,  6);
            Array.Copy(Moves,       copy.Moves,       4);
            Array.Copy(PP,          copy.PP,          4);
            Array.Copy(MaxPP,       copy.MaxPP,       4);
            Array.Copy(PPUpCount,   copy.PPUpCount,   4);
            return copy;
        }

        // -------------------------------------------------------
        // IUnitIdentifyParameter
        // -------------------------------------------------------
        public DevNo  GetDevNo()               => Species;
        public FormNo GetFormNo()              => Form;
        /// <summary>
        /// Changes only the stored form value.
        /// </summary>
        public void   ChangeForm(FormNo formNo) => Form = formNo;

        // -------------------------------------------------------
        // IUnitInterchangeParameter
        // -------------------------------------------------------
        /// <summary>指定の能力の GiveEffort を返す。</summary>
        public byte GetGiveEffortPower(StatId powerId) => GiveEffort[(int)powerId];

        /// <summary>レベルから必要経験値を返す。</summary>
        public uint GetMinExp(byte level)
        {
            // オーバーライドがあれば使用
            if (MinExpOverride != null) return MinExpOverride(level);
            // デフォルト: Level^3
            return (uint)(level * level * level);
        }
    }
}
