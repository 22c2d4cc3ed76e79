/*
 * Holds one battle's setup parameters, random generator, result data and tallies, and answers rule
 * queries from other battle code through four interfaces. The constructor seeds the generator and
 * builds a BattleCalc around it, and the random, type and target queries forward to that
 * calculator. Most rule answers come from the competitor type: Wild and Trainer count as scenario
 * mode, which turns on items, friendship and experience. A battle result is kept once by
 * NotifyBattleResult or overwritten by SetBattleResult, and GetBattleResult copies it into
 * ResultData. Prize money is stored by SetRegularMoney and then scaled and locked by the first
 * FixRegularMoney call.
 */
using System;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event.Handler;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Section;

namespace BattleEngine.MainSystem;

public class MainModule : Section.IMainModuleQuery, BattleEnv.IMainModuleQuery, IHandlerMainModule, IEventLauncherMainModule
{
    /// <summary>
    /// The same generator is passed to _battleCalc, so GetRand and the seed that GetRandomSeed
    /// reports come from one sequence.
    /// </summary>
    private readonly BattleRandom _randSys = new();
    private readonly BattleCalc _battleCalc;
    private readonly SetupParam _setupParam;
    private readonly ResultData _resultData = new();
    private readonly ExternalDataRecords _records = new();

    private byte _myClientID;
    private uint _regularMoney;
    private bool _getMoneyFixed;

    private bool _gameTimeOver;

    /// <summary>
    /// Max means no result has been reported yet; NotifyBattleResult and GetBattleResult both test
    /// for it.
    /// </summary>
    private BattleResult _serverResult = BattleResult.Max;
    private ResultCause _serverResultCause = ResultCause.Other;
    private bool _wazaEffectEnable = true;

    public MainModule(SetupParam setupParam)
    {
        _setupParam = setupParam ?? throw new ArgumentNullException(nameof(setupParam));

        _myClientID = setupParam.PlayerCommPos;
        _wazaEffectEnable = setupParam.IsWazaEffectEnable;

        // A nonzero debug seed gives a repeatable sequence; zero lets the generator pick its own
        // seed.
        if (setupParam.DebugRandomSeed != 0)
            _randSys.Initialize(setupParam.DebugRandomSeed);
        else
            _randSys.Initialize();

        // Built after seeding so the calculator draws from the sequence chosen above.
        _battleCalc = new BattleCalc(_randSys);

        // Ensure max follow levels are non-zero
        for (int i = 0; i < setupParam.MaxFollowPokeLevels.Length; i++)
        {
            // The caller's array is changed in place, so [0, 50] becomes [100, 50] and
            // GetMaxFollowPokeLevel returns 100 rather than 0 for an unset client.
            if (setupParam.MaxFollowPokeLevels[i] == 0)
                setupParam.MaxFollowPokeLevels[i] = 100;
        }
    }

    public SetupParam GetSetupParam() => _setupParam;
    public ResultData GetResultData() => _resultData;
    public ExternalDataRecords GetExternalRecords() => _records;
    public BattleCalc GetBattleCalcInstance() => _battleCalc;
    public ulong GetRandomSeed() => _randSys.GetSeed();
    public void SetGameTimeOver(bool value) => _gameTimeOver = value;
    public byte GetPlayerClientID() => _myClientID;

    public byte GetPokeFriendship(BattleEnv.BattleEnv battleEnv, BattleUnit unit)
    {
        // Friendship counts only in Wild or Trainer battles, and only for units owned by the
        // player's client; every other case reads 0.
        if (!IsCompetitorScenarioMode())
            return 0;
        byte clientId = battleEnv.GetBattleEnvUtil().PokeIdToClientId(unit.GetID());
        if (clientId != _myClientID)
            return 0;
        return unit.GetFriendship();
    }

    public bool IsSkyBattle() => _setupParam.IsSkyBattle;
    public Func<Section.BaseDamageParams, uint>? GetCalcBaseDamageFunc() => null;
    public uint GetRand(uint range) => _battleCalc.GetRand(range);
    public void RegisterZukanSeeFlag(BattleUnit inPoke)
    {
    }

    public void ReflectNatsukiDead(BattleUnit poke, bool isLargeLevelDifference)
    {
    }

    public bool IsPokeItemConsumeBattle()
    {
        // Uses the same two competitor types as IsCompetitorScenarioMode.
        return _setupParam.Competitor == BattleCompetitor.Wild ||
               _setupParam.Competitor == BattleCompetitor.Trainer;
    }

    public void IncrementStealItemRecord() => _records.StealItemCount++;
    public BattleWeather GetDefaultWeather() => _setupParam.FieldSituation.Weather;

    public EscapeMode GetEscapeMode()
    {
        // Wild battles allow running, Trainer battles forbid it, and any other competitor asks for
        // confirmation; IsEscapeEnableBattle and CanUseEscapeItem are both derived from this
        // mapping.
        return _setupParam.Competitor switch
        {
            BattleCompetitor.Wild => EscapeMode.Wild,
            BattleCompetitor.Trainer => EscapeMode.Forbidden,
            _ => EscapeMode.Confirm,
        };
    }

    public void NotifyPokeMemory_AllDead(BattleEnv.BattleEnv battleEnv, byte causePokeID)
    {
        // Recorded only in scenario mode, and a later call overwrites the client and poke recorded
        // by an earlier one.
        if (!IsCompetitorScenarioMode())
            return;
        byte clientId = battleEnv.GetBattleEnvUtil().PokeIdToClientId(causePokeID);
        _resultData.AllDeadCausedClientId = clientId;
        _resultData.AllDeadCausedPokeIdx = causePokeID;
    }

    public void IncrementRecordDeadCount() => _records.DeadCount++;
    public void IncrementRecordKillCount() => _records.KillCount++;
    public void IncrementRecordEscapeFailedCount() => _records.EscapeFailedCount++;
    public BattleCommMode GetCommMode() => _setupParam.CommMode;

    /// <summary>
    /// Only captures made by the player's client are kept, and a repeated pokeID is ignored, so
    /// CapturedDaldedor never holds two records with the same PokeId.
    /// </summary>
    public void AddCaptured(byte clientID, uint pokeID, ushort ballItemID)
    {
        // Captures by other clients are dropped, so GetCapturedNums counts only the player's
        // distinct captures.
        if (clientID != _myClientID)
            return;
        foreach (var existing in _resultData.CapturedDaldedor)
        {
            if (existing.PokeId == pokeID)
                return;
        }
        _resultData.CapturedDaldedor.Add(new CaptureRecord
        {
            ClientId = clientID,
            PokeId = pokeID,
            BallItemId = ballItemID
        });
    }

    public void NotifyBattleResult(BattleResult result, ResultCause cause)
    {
        // The first reported result wins and later notifications are ignored; only SetBattleResult
        // can replace it.
        if (_serverResult == BattleResult.Max)
        {
            _serverResult = result;
            _serverResultCause = cause;
        }
    }

    public BattleResult GetBattleResult()
    {
        // Reading the result also stores it in _resultData. With no result reported, Lose is
        // returned and _resultData.Result is left unchanged.
        if (_serverResult != BattleResult.Max)
        {
            _resultData.Result = _serverResult;
            return _serverResult;
        }
        return BattleResult.Lose;
    }

    public BattleCompetitor GetCompetitor() => _setupParam.Competitor;

    public bool IsClientLimitTimeExist()
    {
        // Spectators never have a client time limit; for everyone else a limit of 0 means there is
        // none.
        if (_setupParam.IsWatchMember)
            return false;
        return _setupParam.LimitTimeClient != 0;
    }

    public bool IsResultStrictMode(BattleRule rule)
    {
        // Only Communication battles are strict, whatever rule is passed in.
        return _setupParam.Competitor == BattleCompetitor.Communication;
    }

    public bool CheckGameLimitTimeOver()
    {
        // With no game time limit, a time-over flag set through SetGameTimeOver is ignored.
        if (_setupParam.LimitTimeGame == 0)
            return false;
        return _gameTimeOver;
    }

    public void NotifyCmdCheckError()
    {
        _resultData.CmdIllegalFlag = true;
    }

    public bool IsIrekaeMode(BattleRule rule)
    {
        // Replacement switching needs all four conditions, so a trainer double battle or any
        // linked battle never uses it.
        return _setupParam.Competitor == BattleCompetitor.Trainer &&
               rule == BattleRule.Single &&
               _setupParam.CommMode == BattleCommMode.None &&
               _setupParam.ChangeMode == SwitchMode.Replacement;
    }

    public BattleGround GetDefaultGround() => _setupParam.FieldSituation.Ground;

    public uint GetForceQuitTurnCount()
    {
        // The forced-quit turn count applies only to wild battles; every other competitor gets 0.
        if (_setupParam.Competitor == BattleCompetitor.Wild)
            return _setupParam.ForceQuitTurnCount;
        return 0;
    }

    public bool IsFieldWeatherChangeEnabled() => _setupParam.FieldSituation.IsEnableChangeWeather;

    public bool IsCompetitorScenarioMode()
    {
        return _setupParam.Competitor == BattleCompetitor.Wild ||
               _setupParam.Competitor == BattleCompetitor.Trainer;
    }

    public byte GetMaxFollowPokeLevel(byte clientID)
    {
        // A client ID past the end of the array gets the default level of 100.
        if (clientID < _setupParam.MaxFollowPokeLevels.Length)
            return _setupParam.MaxFollowPokeLevels[clientID];
        return 100;
    }

    public IBattleCalc GetBattleCalc() => _battleCalc;

    public PokePosition DecideWazaTargetAuto(BattleEnv.BattleEnv battleEnv, BattleUnit unit, WazaNo waza)
    {
        return _battleCalc.DecideWazaTargetAuto(this, battleEnv, unit, waza);
    }

    public uint GetExpLevelCap(byte clientID, byte deadUnitLevel) => 100;

    public void IncrementRecordWazaCount() => _records.WazaCount++;

    public bool GetSetupStatusFlag(byte flag)
    {
        // A flag index past the end of the array reads as false, not as an error.
        if (flag < _setupParam.StatusFlags.Length)
            return _setupParam.StatusFlags[flag];
        return false;
    }

    public void IncrementRecordHaneruCount() => _records.HaneruCount++;
    public void IncrementRecordWaruagakiCount() => _records.WaruagakiCount++;
    public void IncrementRecordWazaNoEffectCount() => _records.WazaNoEffectCount++;

    /// <summary>
    /// Experience needs both scenario mode and a battle that grants rewards, while money needs only
    /// the latter.
    /// </summary>
    public bool IsExpSeqEnable() => IsCompetitorScenarioMode() && !_setupParam.IsNoGainBattle;
    public void AddRecordGainedExp(uint exp) => _records.GainedExp += exp;

    public void DecrementPlayerItem(byte clientID, ushort itemID)
    {
    }

    public void IncrementRecordBallThrowCount() => _records.BallThrowCount++;
    public void IncrementRecordRecoverItemCount() => _records.RecoverItemCount++;

    public void CalcNatsukiItemUse(BattleUnit target, ushort itemID)
    {
    }

    public bool IsMoneySeqEnable() => !_setupParam.IsNoGainBattle;

    public bool IsEscapeEnableBattle() => GetEscapeMode() != EscapeMode.Forbidden;
    public bool IsWazaEffectEnable() => _wazaEffectEnable;
    public object GetFieldSituation() => _setupParam.FieldSituation;
    public bool CheckCritical(byte rank, int ratio) => _battleCalc.CheckCritical(rank, ratio);
    public byte HitCountStd(byte numHitMax) => _battleCalc.HitCountStd(numHitMax);

    public SickCont WazaSickContToBppSickCont(SickContParam wazaSickCont, BattleUnit attacker)
    {
        return _battleCalc.WazaSickContToBppSickCont(wazaSickCont, attacker);
    }

    public BattleTypeAffinity TypeAff(PokeType wazaType, PokeType pokeType)
    {
        return _battleCalc.TypeAff(wazaType, pokeType);
    }

    public BattleTypeAffinity TypeAffMul(BattleTypeAffinity aff1, BattleTypeAffinity aff2)
    {
        return _battleCalc.TypeAffMul(aff1, aff2);
    }

    public bool IsBallExist() => _setupParam.IsBallExist;
    /// <summary>
    /// Writes into the shared SetupParam, so anything else holding that object sees the change.
    /// </summary>
    public void SetBallExist(bool value) => _setupParam.IsBallExist = value;
    public bool NeedReduceHighLevelCaptureRate() => _setupParam.ReduceHighLevelCaptureRate;
    public byte GetCaptureLevelCap() => _setupParam.CaptureLevelCap;
    public uint GetCapturedNums() => (uint)_resultData.CapturedDaldedor.Count;
    public bool IsItemEnable() => IsCompetitorScenarioMode();

    public bool IsFriendshipActive(BattleEnv.BattleEnv battleEnv, BattleUnit unit)
    {
        if (!IsCompetitorScenarioMode())
            return false;
        byte clientId = battleEnv.GetBattleEnvUtil().PokeIdToClientId(unit.GetID());
        return clientId == _myClientID;
    }

    public bool IsMustCaptureMode() => _setupParam.IsMustCapture;
    public bool HasPlayerGakusyuSouti() => true;
    public bool HasPlayerKeikenOmamori() => _setupParam.HasExpCharm;
    /// <summary>
    /// A multiplier of zero or below is treated as 1, so experience is never zeroed or negated
    /// here.
    /// </summary>
    public int GetExpMultiplier() => _setupParam.ExpMultiplier > 0 ? _setupParam.ExpMultiplier : 1;
    public bool HasPlayerHokakuOmamori() => _setupParam.HasCaptureCharm;
    public bool CanUseEscapeItem() => GetEscapeMode() == EscapeMode.Wild;
    public ResultCause GetBattleResultCause() => _serverResultCause;

    public uint FixRegularMoney(uint moneyDoubleUpRatio)
    {
        // After the first call the cached amount is returned, whatever ratio is passed later.
        if (_getMoneyFixed)
            return _regularMoney;

        // Example: 500 stored, ratio 2, MoneyRate 3 gives 3000. The cap is applied only after both
        // uint multiplications.
        _regularMoney *= moneyDoubleUpRatio;
        _regularMoney *= _setupParam.MoneyRate;
        if (_regularMoney > BattleConstants.RegularMoneyMax)
            _regularMoney = BattleConstants.RegularMoneyMax;
        // Locks the amount; a later SetRegularMoney still changes the field but not what this
        // method returns.
        _getMoneyFixed = true;
        return _regularMoney;
    }

    public void SetRegularMoney(uint value) => _regularMoney = value;

    public void SetBattleResult(BattleResult result)
    {
        // Unlike NotifyBattleResult, this overwrites any earlier result and updates _resultData at
        // once.
        _serverResult = result;
        _resultData.Result = result;
    }

    public BattleRule GetBattleRule() => _setupParam.Rule;
}
