/*
 * Holds the battle-wide field state: the weather with its set and elapsed turns, the ground, and
 * one EffectState per FieldEffectType. Each EffectState keeps a continuation rule, a turn counter
 * and a list of dependent poke IDs. Weather and ground are also tracked as slots in that array, so
 * SetWeather, SetGround and RemoveEffect keep the two views in step. Ending a turn is split:
 * TurnCheckWeather and IncTurnCount only report that time is up, and the caller removes the
 * effect. The whole state can be copied with CopyFrom, or written to and read back from a
 * fixed-size byte buffer.
 */
using System.Collections.Generic;
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Field
{
    /// <summary>
    /// 場全体の状態：天候、地形、フィールド効果（トリックルーム・じゅうりょく・ふういん等）と
    /// それぞれの継続ターン・依存ポケモン。
    /// </summary>
    public class FieldStatus : IFieldStatusQuery, IBattleSerializable
    {
        /// <summary>天候の継続ターン数に指定すると無期限</summary>
        public const byte WeatherTurnPermanent = 255;
        /// <summary>
        /// Caps each effect's dependent list and sets how many ID slots are written per effect when
        /// serializing.
        /// </summary>
        private const int DependPokeMax = 6;

        /// <summary>
        /// A struct held in an array, so the methods below take it by ref; changing a plain local
        /// copy would leave _effects untouched.
        /// </summary>
        private struct EffectState
        {
            public bool Enable;
            public SickCont Cont;
            public byte TurnCount;
            public List<byte> DependPoke;
        }

        private BattleWeather _weather;
        private byte _weatherTurn;
        private byte _weatherPassedTurn;
        private byte _weatherCausePokeId;
        private bool _enableChange;
        private BattleGround _ground;
        private readonly EffectState[] _effects = new EffectState[(int)FieldEffectType.Max];
        private IFuinChecker _fuinChecker;

        public FieldStatus()
        {
            // The lists are created once here and afterward only cleared or refilled, so Init and
            // CopyFrom never replace them.
            for (int i = 0; i < _effects.Length; i++) _effects[i].DependPoke = new List<byte>();
            Init();
        }

        /// <summary>
        /// Returns the weather, the ground and every effect to the empty state, but leaves
        /// _fuinChecker as it was.
        /// </summary>
        public void Init()
        {
            _weather = BattleWeather.None;
            _weatherTurn = 0;
            _weatherPassedTurn = 0;
            _weatherCausePokeId = 0;
            _enableChange = true;
            _ground = BattleGround.None;
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].Enable = false;
                _effects[i].Cont = SickCont.MakeNull();
                _effects[i].TurnCount = 0;
                _effects[i].DependPoke.Clear();
            }
        }

        /// <summary>ふういんの判定に使う、ポケモンの関係とワザを調べる窓口</summary>
        public void SetFuinChecker(IFuinChecker checker) => _fuinChecker = checker;

        /// <summary>
        /// Copies the values, and copies the dependent IDs into this object's own lists, so the two
        /// states share no list afterward; the checker reference is shared.
        /// </summary>
        public void CopyFrom(FieldStatus src)
        {
            _weather = src._weather;
            _weatherTurn = src._weatherTurn;
            _weatherPassedTurn = src._weatherPassedTurn;
            _weatherCausePokeId = src._weatherCausePokeId;
            _enableChange = src._enableChange;
            _ground = src._ground;
            _fuinChecker = src._fuinChecker;
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].Enable = src._effects[i].Enable;
                _effects[i].Cont = src._effects[i].Cont;
                _effects[i].TurnCount = src._effects[i].TurnCount;
                _effects[i].DependPoke.Clear();
                _effects[i].DependPoke.AddRange(src._effects[i].DependPoke);
            }
        }

        // ---- 天候 ----

        public BattleWeather GetWeather() => _weather;
        public byte GetWeatherCausePokeID() => _weatherCausePokeId;

        /// <summary>天候の残りターン（無期限は 255）</summary>
        public byte GetWeatherRemainingTurn()
        {
            // Example: a 5-turn weather with 2 turns passed gives 3; once the passed count reaches
            // or exceeds the set count, the result is 0 rather than a wrapped byte.
            if (_weatherTurn == WeatherTurnPermanent) return WeatherTurnPermanent;
            return (byte)(_weatherTurn > _weatherPassedTurn ? _weatherTurn - _weatherPassedTurn : 0);
        }

        public void SetWeather(BattleWeather weather, byte turn, byte causePokeId)
        {
            // Setting a weather resets the elapsed count; passing None disables the Weather slot,
            // which also clears its turn count and dependents.
            _weather = weather;
            _weatherTurn = turn;
            _weatherPassedTurn = 0;
            _weatherCausePokeId = causePokeId;
            SetEffectEnable(FieldEffectType.Weather, weather != BattleWeather.None);
        }

        public void EndWeather()
        {
            SetWeather(BattleWeather.None, 0, 0);
        }

        public void IncWeatherPassedTurn()
        {
            // Stops at 255 so the byte never wraps.
            if (_weatherPassedTurn < byte.MaxValue) _weatherPassedTurn++;
        }

        /// <summary>
        /// ターン経過。継続ターンを使い切った天候を返す（終わらなければ None）。
        /// 天候そのものは EndWeather で消す。
        /// </summary>
        public BattleWeather TurnCheckWeather()
        {
            // With no weather or a permanent one, nothing advances. Otherwise the elapsed count
            // rises first, so a 5-turn weather returns its type on the fifth call and keeps
            // returning it on later calls until EndWeather clears it.
            if (_weather == BattleWeather.None || _weatherTurn == WeatherTurnPermanent) return BattleWeather.None;
            IncWeatherPassedTurn();
            return _weatherPassedTurn >= _weatherTurn ? _weather : BattleWeather.None;
        }

        public bool IsEnableChange() => _enableChange;
        public void SetEnableChange(bool enable) => _enableChange = enable;

        // ---- 地形 ----

        public BattleGround GetGround() => _ground;

        public void SetGround(BattleGround ground, SickCont cont)
        {
            // 地形は上書きされる：前の地形の継続ターンは引き継がない
            RemoveEffect(FieldEffectType.Ground);
            // The removal above also resets _ground to None, so passing None simply clears the
            // ground.
            if (ground == BattleGround.None) return;
            AddEffect(FieldEffectType.Ground, cont);
            _ground = ground;
        }

        // ---- フィールド効果 ----

        public bool CheckEffect(FieldEffectType effectType)
        {
            // Types at or past Max read as absent instead of indexing outside the array.
            return effectType < FieldEffectType.Max && _effects[(int)effectType].Enable;
        }

        private void SetEffectEnable(FieldEffectType type, bool enable)
        {
            _effects[(int)type].Enable = enable;
            if (!enable)
            {
                _effects[(int)type].TurnCount = 0;
                _effects[(int)type].DependPoke.Clear();
            }
        }

        /// <summary>効果を追加する（既にあれば失敗）</summary>
        public bool AddEffect(FieldEffectType effectType, SickCont cont)
        {
            ref EffectState st = ref _effects[(int)effectType];
            // Adding an effect that is already active returns false and keeps the existing
            // continuation and turn count.
            if (st.Enable) return false;
            st.Enable = true;
            st.Cont = cont;
            st.TurnCount = 0;
            st.DependPoke.Clear();
            // A nonzero dependent ID from the continuation becomes the first entry; an ID of 0
            // adds nothing.
            uint depend = cont.GetDependentPokeId();
            if (depend != 0) st.DependPoke.Add((byte)depend);
            return true;
        }

        public bool RemoveEffect(FieldEffectType effectType)
        {
            ref EffectState st = ref _effects[(int)effectType];
            if (!st.Enable) return false;
            st.Enable = false;
            st.Cont = SickCont.MakeNull();
            st.TurnCount = 0;
            st.DependPoke.Clear();
            // Removing the Ground or Weather slot also clears the matching field, so CheckEffect
            // agrees with GetGround and GetWeather.
            if (effectType == FieldEffectType.Ground) _ground = BattleGround.None;
            if (effectType == FieldEffectType.Weather) { _weather = BattleWeather.None; _weatherTurn = 0; _weatherPassedTurn = 0; }
            return true;
        }

        /// <summary>効果のターンを1進め、継続ターンを使い切ったら true（効果の削除は呼び出し側）</summary>
        public bool IncTurnCount(FieldEffectType effectType)
        {
            ref EffectState st = ref _effects[(int)effectType];
            if (!st.Enable) return false;
            // Only Turn and PokeTurn continuations count turns; any other kind returns false and
            // never runs out here. Example: with a turn max of 5, the fifth call returns true.
            if (st.Cont.Type != SickContType.Turn && st.Cont.Type != SickContType.PokeTurn) return false;
            st.TurnCount++;
            return st.TurnCount >= st.Cont.GetTurnMax();
        }

        /// <summary>効果に依存ポケモンを足す（効果がなければ失敗）</summary>
        public bool AddDependPoke(FieldEffectType effectType, byte pokeId)
        {
            ref EffectState st = ref _effects[(int)effectType];
            // Fails for an inactive effect, an ID already in the list, or a list that already
            // holds DependPokeMax entries.
            if (!st.Enable || st.DependPoke.Contains(pokeId) || st.DependPoke.Count >= DependPokeMax) return false;
            st.DependPoke.Add(pokeId);
            return true;
        }

        /// <summary>依存ポケモンを外す。依存がなくなったポケモン依存の効果は消え、true を返す</summary>
        public bool RemoveDependPoke(FieldEffectType effectType, byte pokeId)
        {
            ref EffectState st = ref _effects[(int)effectType];
            if (!st.Enable || !st.DependPoke.Remove(pokeId)) return false;
            // Only Poke and PokeTurn continuations end when their last dependent leaves; a Turn
            // effect keeps running with an empty list, and the result is false.
            if (st.DependPoke.Count == 0 && (st.Cont.Type == SickContType.Poke || st.Cont.Type == SickContType.PokeTurn))
            {
                RemoveEffect(effectType);
                return true;
            }
            return false;
        }

        public int GetDependPokeCount(FieldEffectType effectType) => _effects[(int)effectType].DependPoke.Count;

        public bool CheckDependPoke(FieldEffectType effectType, byte pokeId) => _effects[(int)effectType].DependPoke.Contains(pokeId);

        /// <summary>
        /// ふういん：相手側のふういん使用者がそのワザを覚えていれば使えない。
        /// </summary>
        public bool CheckFuin(byte attackerPokeId, WazaNo waza)
        {
            // Nothing is blocked without the Imprison effect or a checker.
            if (!CheckEffect(FieldEffectType.Imprison) || _fuinChecker == null) return false;
            foreach (byte fuinPokeId in _effects[(int)FieldEffectType.Imprison].DependPoke)
            {
                // The attacker's own entry and its allies' entries are skipped; any other
                // dependent that can use the move blocks it.
                if (fuinPokeId == attackerPokeId) continue;
                if (_fuinChecker.IsFriendPokeID(attackerPokeId, fuinPokeId)) continue;
                if (_fuinChecker.CanUnitUseMove(fuinPokeId, waza)) return true;
            }
            return false;
        }

        // ---- かがくへんかガス ----

        public bool IsNeutralizingGasEffective() => CheckEffect(FieldEffectType.NeutralizingGas);

        /// <summary>ガスの中でも働く特性（書き換えられない特性）か</summary>
        public bool CheckAbilityEffectiveUnderNeutralizingGas(TokuseiNo ability)
        {
            // Returns false when the helper's function has not been set.
            return BattleCalcHelpers.IsNeverChangeTokuseiFunc != null && BattleCalcHelpers.IsNeverChangeTokusei(ability);
        }

        // ---- シリアライズ ----

        public int Serialize(byte[] buffer)
        {
            // A MemoryStream built over the caller's array cannot grow, so the buffer must hold
            // GetSerializedDataSize bytes, or the writer throws NotSupportedException.
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            w.Write((byte)_weather);
            w.Write(_weatherTurn);
            w.Write(_weatherPassedTurn);
            w.Write(_weatherCausePokeId);
            w.Write(_enableChange);
            w.Write((byte)_ground);
            foreach (var st in _effects)
            {
                w.Write(st.Enable);
                // Each continuation is split into three uints (12 bytes), which Deserialize joins
                // back with SickCont.FromSplit32.
                st.Cont.Split32(out uint high, out uint low, out uint cause);
                w.Write(high);
                w.Write(low);
                w.Write(cause);
                w.Write(st.TurnCount);
                w.Write((byte)st.DependPoke.Count);
                // Always writes DependPokeMax slots and pads the unused ones with 0, so every
                // effect takes the same number of bytes.
                for (int i = 0; i < DependPokeMax; i++) w.Write(i < st.DependPoke.Count ? st.DependPoke[i] : (byte)0);
            }
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            _weather = (BattleWeather)r.ReadByte();
            _weatherTurn = r.ReadByte();
            _weatherPassedTurn = r.ReadByte();
            _weatherCausePokeId = r.ReadByte();
            _enableChange = r.ReadBoolean();
            _ground = (BattleGround)r.ReadByte();
            for (int e = 0; e < _effects.Length; e++)
            {
                _effects[e].Enable = r.ReadBoolean();
                uint high = r.ReadUInt32(), low = r.ReadUInt32(), cause = r.ReadUInt32();
                _effects[e].Cont = SickCont.FromSplit32(high, low, cause);
                _effects[e].TurnCount = r.ReadByte();
                int count = r.ReadByte();
                _effects[e].DependPoke.Clear();
                for (int i = 0; i < DependPokeMax; i++)
                {
                    byte id = r.ReadByte();
                    // Reads every one of the DependPokeMax slots to stay aligned, but keeps only
                    // the first count IDs.
                    if (i < count) _effects[e].DependPoke.Add(id);
                }
            }
            return (int)ms.Position;
        }

        /// <summary>
        /// 6 header bytes, then per effect 1 enable byte, 12 for the continuation, 1 turn count, 1
        /// list count and DependPokeMax IDs: 21 bytes per effect with the current maximum of 6.
        /// </summary>
        public int GetSerializedDataSize() => 6 + _effects.Length * (1 + 12 + 1 + 1 + DependPokeMax);
    }
}
