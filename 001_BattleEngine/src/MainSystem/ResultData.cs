/*
 * Plain holders for what a battle produced: the outcome with its causing client and slot,
 * captures, and per-slot level-up indexes, plus a set of counters. Result starts as Lose. The
 * capture list and level-up array are get-only, so their contents can change but the instances
 * cannot be replaced.
 */
using System.Collections.Generic;
using BattleEngine.Core.Types;

namespace BattleEngine.MainSystem;

/// <summary>バトル結果データ</summary>
public class ResultData
{
    public BattleResult Result { get; set; } = BattleResult.Lose;
    public byte AllDeadCausedClientId { get; set; }
    public byte AllDeadCausedPokeIdx { get; set; }
    public bool CmdIllegalFlag { get; set; }
    public List<CaptureRecord> CapturedDaldedor { get; } = new();
    public byte[] LevelUpPokeIndex { get; } = new byte[5];
}

/// <summary>外部データレコード（ExternalDataRecords）</summary>
public class ExternalDataRecords
{
    public uint DeadCount { get; set; }
    public uint KillCount { get; set; }
    public uint EscapeFailedCount { get; set; }
    public uint StealItemCount { get; set; }
    public uint WazaCount { get; set; }
    public uint HaneruCount { get; set; }
    public uint WaruagakiCount { get; set; }
    public uint WazaNoEffectCount { get; set; }
    public uint BallThrowCount { get; set; }
    public uint RecoverItemCount { get; set; }
    public uint GainedExp { get; set; }
}
