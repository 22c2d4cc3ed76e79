/*
 * Accumulates experience and stat values across several sources. Clear resets the work, then each
 * Merge adds another work's counters into this one. FBonus keeps the first nonzero value, and
 * IsGakusyuSoutiOnly stays true only while every merged work has IsGakusyuSouti set.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;

namespace BattleEngine.Section
{
    /// <summary>経験値計算用ワークエリア</summary>
    public struct ExpCalcWork
    {
        public uint   Exp;
        public byte   Hp;
        public byte   Pow;
        public byte   Def;
        public byte   Agi;
        public byte   SpPow;
        public byte   SpDef;
        public byte   FBonus;
        public bool   IsGakusyuSouti;
        public bool   IsGakusyuSoutiOnly;

        public void Clear()
        {
            Exp     = 0;
            Hp      = Pow = Def = Agi = SpPow = SpDef = 0;
            FBonus  = 0;
            IsGakusyuSouti     = false;
            // Starts true so that Merge can clear it: it stays true only if no merged work lacks
            // IsGakusyuSouti.
            IsGakusyuSoutiOnly = true;
        }

        public void Merge(in ExpCalcWork rhs)
        {
            Exp += rhs.Exp;
            Hp  += rhs.Hp;
            Pow += rhs.Pow;
            Def += rhs.Def;
            Agi += rhs.Agi;
            SpPow += rhs.SpPow;
            SpDef += rhs.SpDef;
            // The first nonzero FBonus wins. Later nonzero values are ignored, so the merge order
            // decides which value is kept.
            if (FBonus == 0) FBonus = rhs.FBonus;
            if (!rhs.IsGakusyuSouti) IsGakusyuSoutiOnly = false;
        }
    }
}
