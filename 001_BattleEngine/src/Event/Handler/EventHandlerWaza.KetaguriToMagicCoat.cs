/*
 * Event handlers for individual moves that change a move's type, power, accuracy, hide checks or
 * held items while the battle processes its events. Each ADD_ method returns a table that binds
 * EventIDs to handlers. Most handlers first compare an event variable (PokeId or PokeIdAtk) with
 * their own pokeID and return early unless they belong to the acting Pokémon. They then read
 * battle state through HandlerCommon and write results back with RewriteEventVar, MulEventVar,
 * MulWazaBasePower or SetWazaEffectIndex. Where a move has both a WazaParam handler and a
 * WazaPowerBase handler, both derive their answer from the same helper, so type and power stay
 * consistent.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        // --- DAMEOSHI ---
        private static void Handler_Dameosi(EventHandlerArgs args, uint pokeID)
        {
            // The handler acts only on events where its own Pokémon is the attacker.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // The defender's ID is taken from the event, so the flag check below looks at the
            // move's target, not the user.
            var unit = HandlerCommon.GetUnitParam(args, (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            // If the target already has the Damaged turn flag this turn, base power is doubled,
            // for example 50 becomes 100.
            if (unit.TURNFLAG_Get(TurnFlag.Damaged))
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        // --- KETAGURI ---
        private static EventHandlerTable[] ADD_Ketaguri()
        {
            // A single WazaPowerBase entry is enough because only power varies here; the move's
            // type is left alone.
            return new[] { new EventHandlerTable() { EventId = EventID.WazaPowerBase, Handler = Handler_Ketaguri } };
        }

        /// <summary>
        /// This handler replaces WazaPower outright instead of scaling it, so any base power set
        /// earlier in the event is discarded.
        /// </summary>
        private static void Handler_Ketaguri(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            
            // The weight lookup is keyed on the defender, so the power depends on the target and
            // not on the user.
            var desc = new FromEventGetWeightDescription { PokeID = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) };
            // GetWeight receives the event args as well as the description, so any weight
            // adjustments it applies are already included in this value.
            uint weight = HandlerCommon.GetWeight(args, desc);
            // Each threshold is an inclusive lower bound, checked from the largest down. A weight
            // of 600 falls to the 500 branch and gives 80. A weight of exactly 2000 gives 120, and
            // anything below 100 gives 20.
            uint pow;
            if (weight >= 2000) pow = 120;
            else if (weight >= 1000) pow = 100;
            else if (weight >= 500) pow = 80;
            else if (weight >= 250) pow = 60;
            else if (weight >= 100) pow = 40;
            else pow = 20;
            
            // The power is cast back to int because event variables are stored as signed ints, and
            // the largest value here, 120, fits easily.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)pow);
        }

        // --- WEATHER BALL ---
        private static EventHandlerTable[] ADD_WeatherBall()
        {
            // The type is fixed on WazaParam and the power on WazaPowerBase. Each handler reads
            // the local weather on its own, so both see the same weather within one use.
            return new[] {
                new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_WeatherBall_Type },
                new EventHandlerTable() { EventId = EventID.WazaPowerBase, Handler = Handler_WeatherBall_Pow }
            };
        }

        /// <summary>
        /// The method fills both Type and EffIndex for every input and returns true only when the
        /// weather matched a listed case.
        /// </summary>
        private static bool GetWeatherBallParam(ref WeatherBallParam param, BattleWeather weather)
        {
            switch (weather)
            {
                // Both sun variants share one result, so each gives type Fire and effect index 1.
                case BattleWeather.Sunny:
                case BattleWeather.HarshSunlight:
                    param.Type = PokeType.Fire;
                    param.EffIndex = 1;
                    return true;
                // Both rain variants give type Water and effect index 4.
                case BattleWeather.Rain:
                case BattleWeather.HeavyRain:
                    param.Type = PokeType.Water;
                    param.EffIndex = 4;
                    return true;
                case BattleWeather.Sandstorm:
                    param.Type = PokeType.Rock;
                    param.EffIndex = 3;
                    return true;
                // Sandstorm maps to index 3 and Snow to index 2, so the effect indices do not
                // follow the order of the cases.
                case BattleWeather.Snow:
                    param.Type = PokeType.Ice;
                    param.EffIndex = 2;
                    return true;
            }
            // Any other weather falls through to here. The type becomes Normal and the index 0,
            // overwriting whatever type the caller placed in param.
            param.Type = PokeType.Normal;
            param.EffIndex = 0;
            return false;
        }

        /// <summary>
        /// The check uses PokeId rather than PokeIdAtk because WazaParam events carry the user
        /// under that label.
        /// </summary>
        private static void Handler_WeatherBall_Type(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // The weather is the local weather at the user's position, passed as a byte ID, rather
            // than the global weather.
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            // The current move type is loaded into param first, but GetWeatherBallParam overwrites
            // Type in every branch, including the fallback.
            var param = new WeatherBallParam { Type = (PokeType)HandlerCommon.GetEventVar_WAZA_TYPE(args), EffIndex = 0 };
            // The boolean result is ignored here. The type and effect index are rewritten even in
            // neutral weather, where they become Normal and 0.
            GetWeatherBallParam(ref param, weather);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)param.Type);
            var desc = new FromEventSetWazaEffectIndexDescription { EffectIndex = param.EffIndex };
            // The effect index is set after the type rewrite; index 0 accompanies the Normal type.
            HandlerCommon.SetWazaEffectIndex(args, desc);
        }

        /// <summary>
        /// The power handler does not call GetWeatherBallParam. It doubles power for every weather
        /// except None and Turbulence, including cases that fell back to Normal type.
        /// </summary>
        private static void Handler_WeatherBall_Pow(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            if (weather != BattleWeather.None && weather != BattleWeather.Turbulence)
            {
                uint pow = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.WazaPower);
                // A left shift by one doubles the value, so a base power of 50 becomes 100.
                pow <<= 1;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)pow);
            }
        }

        // --- DAICHI NO HADO ---
        private static EventHandlerTable[] ADD_DaichiNoHado()
        {
            // As with the weather-based move, one handler sets type and effect index and the other
            // sets power, and both rely on DaichiNoHado_GetGroundWazaType.
            return new[] {
                new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_DaichiNoHado_Type },
                new EventHandlerTable() { EventId = EventID.WazaPowerBase, Handler = Handler_DaichiNoHado_Pow }
            };
        }

        /// <summary>
        /// The type stays Normal unless the user is grounded, not in a TameHide state, and a listed
        /// terrain is active.
        /// </summary>
        private static PokeType DaichiNoHado_GetGroundWazaType(EventHandlerArgs args, uint pokeID)
        {
            var type = PokeType.Normal;
            // IsIncludeHikouType is set to true so the floating check also counts the Hikou type,
            // not just other floating conditions.
            var checkDesc = new CheckFloatingDescription { Target = HandlerCommon.GetUnitParam(args, pokeID), IsIncludeHikouType = true };
            // A floating user returns Normal before the terrain is read, so terrain never affects
            // a user in the air.
            if (HandlerCommon.CheckFloating(args, checkDesc)) return type;
            // A user in a TameHide state also gets Normal, regardless of the terrain.
            if (HandlerCommon.CheckTameHidePoke(args, pokeID)) return type;
            
            var ground = HandlerCommon.GetGround(args);
            // Any terrain value not listed, including none, leaves the type as Normal.
            switch (ground)
            {
                case BattleGround.Grassy: type = PokeType.Grass; break;
                case BattleGround.Misty: type = PokeType.Fairy; break;
                case BattleGround.Electric: type = PokeType.Electric; break;
                case BattleGround.Psychic: type = PokeType.Psychic; break;
            }
            return type;
        }

        /// <summary>
        /// WazaParam events identify the user through PokeId.
        /// </summary>
        private static void Handler_DaichiNoHado_Type(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var type = DaichiNoHado_GetGroundWazaType(args, pokeID);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)type);
            
            // The effect index follows the resolved type: Grass 1, Fairy 2, Electric 3, Psychic 4,
            // and 0 for Normal.
            byte index = 0;
            switch (type)
            {
                case PokeType.Grass: index = 1; break;
                case PokeType.Fairy: index = 2; break;
                case PokeType.Electric: index = 3; break;
                case PokeType.Psychic: index = 4; break;
            }
            var desc = new FromEventSetWazaEffectIndexDescription { EffectIndex = index };
            HandlerCommon.SetWazaEffectIndex(args, desc);
        }

        /// <summary>
        /// Power is doubled only when the helper returns a non-Normal type, so a floating user on
        /// terrain keeps its base power.
        /// </summary>
        private static void Handler_DaichiNoHado_Pow(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // The helper is called again instead of reading WazaType back, so the result depends
            // on the same floating, TameHide and terrain checks the type handler used.
            if (DaichiNoHado_GetGroundWazaType(args, pokeID) != PokeType.Normal)
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        // --- TATSUMAKI ---
        private static EventHandlerTable[] ADD_Tatumaki()
        {
            // The CheckPokeHide entry lets the move reach a target in a particular hidden state;
            // the WazaPowerBase entry adds bonus power against it.
            return new[] {
                new EventHandlerTable() { EventId = EventID.CheckPokeHide, Handler = Handler_Tatumaki_CheckHide },
                new EventHandlerTable() { EventId = EventID.WazaPowerBase, Handler = Handler_Tatumaki }
            };
        }

        /// <summary>
        /// When the event's PokeHide value equals 3, CheckPokeHideValid is cleared, so that hidden
        /// state does not make this attacker's move miss.
        /// </summary>
        private static void Handler_Tatumaki_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeHide) == 3)
            {
                // Writing false affects only this check; other PokeHide values keep their default
                // result.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckPokeHideValid, false);
            }
        }

        /// <summary>
        /// Power doubles when the defender has ContFlag.SoraWoTobu set, for example 40 becomes 80.
        /// </summary>
        private static void Handler_Tatumaki(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var def = HandlerCommon.GetUnitParam(args, defID);
            // The check reads the continuing flag on the defender, so the bonus depends on the
            // target's state at power calculation time.
            if (def.CONTFLAG_Get(ContFlag.SoraWoTobu))
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        // --- KAMINARI ---
        private static EventHandlerTable[] ADD_Kaminari()
        {
            // There are three hooks: the hide check, the hit cancel that can guarantee a hit, and
            // the hit ratio that can be lowered.
            return new[] {
                new EventHandlerTable() { EventId = EventID.CheckPokeHide, Handler = Handler_Kaminari_CheckHide },
                new EventHandlerTable() { EventId = EventID.CalcHitCancel, Handler = Handler_Kaminari_ExcuseHitCalc },
                new EventHandlerTable() { EventId = EventID.WazaHitRatio, Handler = Handler_Kaminari_HitRatio }
            };
        }

        /// <summary>
        /// This uses the same hide-value test as the handler above; a PokeHide of 3 makes the hide
        /// check invalid for this attacker.
        /// </summary>
        private static void Handler_Kaminari_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeHide) == 3)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckPokeHideValid, false);
            }
        }

        /// <summary>
        /// ExcuseHit is set to true when the weather counts as rain, which lets the hit skip the
        /// accuracy roll.
        /// </summary>
        private static void Handler_Kaminari_ExcuseHitCalc(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // The weather is read at the defender's position, while the hit-ratio handler below
            // reads it at the attacker's position.
            var weather = HandlerCommon.GetLocalWeather(args, (byte)defID);
            // IsRainWeather comes from the battle calculator, so which weather values count as
            // rain is decided there and not here.
            if (HandlerCommon.GetBattleCalc(args).IsRainWeather(weather))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ExcuseHit, true);
            }
        }

        /// <summary>
        /// In weather the battle calculator treats as sunny, accuracy is replaced with 50,
        /// overwriting the move's base hit ratio.
        /// </summary>
        private static void Handler_Kaminari_HitRatio(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            if (HandlerCommon.GetBattleCalc(args).IsShineWeather(weather))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaHitRatio, 50);
            }
        }

        // --- FUBUKI ---
        private static EventHandlerTable[] ADD_Fubuki()
        {
            return new[] { new EventHandlerTable() { EventId = EventID.CalcHitCancel, Handler = Handler_Fubuki } };
        }

        /// <summary>
        /// This handler reads the global weather with GetWeather, unlike the other handlers in this
        /// document, which read the local weather.
        /// </summary>
        private static void Handler_Fubuki(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var weather = HandlerCommon.GetWeather(args);
            // Only Snow guarantees the hit here; any other weather leaves the normal accuracy
            // calculation in place.
            if (weather == BattleWeather.Snow)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ExcuseHit, true);
            }
        }

        // --- ZETTAI REIDO ---
        private static EventHandlerTable[] ADD_ZettaiReido()
        {
            // The handler is bound to WazaHitRatioIchigeki, so it adjusts accuracy only for the
            // one-hit calculation path.
            return new[] { new EventHandlerTable() { EventId = EventID.WazaHitRatioIchigeki, Handler = Handler_ZettaiReido_HitRatio } };
        }

        private static void Handler_ZettaiReido_HitRatio(EventHandlerArgs args, uint pokeID)
        {
            // The attacker ID is kept in a variable because it is used both for the ownership
            // check and for the unit lookup.
            uint atkID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if (atkID != pokeID) return;
            var atk = HandlerCommon.GetUnitParam(args, atkID);
            // If the attacker does not match the Ice type, the hit ratio is rewritten to 20; an
            // Ice-type user keeps the ratio already computed.
            if (!atk.IsMatchType(PokeType.Ice))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaHitRatio, 20);
            }
        }

        // --- JISHIN ---
        private static EventHandlerTable[] ADD_Jisin()
        {
            // The hide check lets the move reach one hidden state, and a damage-stage handler
            // doubles damage against another condition.
            return new[] {
                new EventHandlerTable() { EventId = EventID.CheckPokeHide, Handler = Handler_Jisin_CheckHide },
                new EventHandlerTable() { EventId = EventID.WazaDmgProc3, Handler = Handler_Jisin_Damage }
            };
        }

        private static void Handler_Jisin_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // This move clears hide validity for PokeHide value 5, a different value from the one
            // checked by the handlers for value 3 above.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeHide) == 5)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckPokeHideValid, false);
            }
        }

        /// <summary>
        /// The handler runs on WazaDmgProc3 and scales the damage ratio, not the base power.
        /// </summary>
        private static void Handler_Jisin_Damage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var def = HandlerCommon.GetUnitParam(args, defID);
            if (def.CONTFLAG_Get(ContFlag.AnaWoHoru))
            {
                // Ratio is multiplied by an Fx32 fixed-point 2.0, doubling the damage when the
                // defender has ContFlag.AnaWoHoru set.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }

        // --- SABAKI NO TUBUTE ---
        private static EventHandlerTable[] ADD_SabakiNoTubute()
        {
            return new[] { new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_SabakiNoTubute } };
        }

        /// <summary>
        /// The type comes from the user's held item, read only when the item can be used.
        /// </summary>
        private static void Handler_SabakiNoTubute(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // If the item cannot be used, the handler returns before writing, so the move keeps
            // its existing type.
            if (!HandlerCommon.CheckItemUsable(args, pokeID)) return;
            
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // GetItem returns a ushort ID, and 0 elsewhere in this document means no item.
            ushort itemId = unit.GetItem();
            
            // Any item ID not listed, including 0, leads to Normal being written as the type.
            PokeType type = PokeType.Normal;
            switch (itemId)
            {
                case 298: type = PokeType.Fire; break;
                case 299: type = PokeType.Water; break;
                case 300: type = PokeType.Electric; break;
                case 301: type = PokeType.Grass; break;
                case 302: type = PokeType.Ice; break;
                case 303: type = PokeType.Fighting; break;
                case 304: type = PokeType.Poison; break;
                case 305: type = PokeType.Ground; break;
                case 306: type = PokeType.Flying; break;
                case 307: type = PokeType.Psychic; break;
                case 308: type = PokeType.Bug; break;
                case 309: type = PokeType.Rock; break;
                case 310: type = PokeType.Ghost; break;
                case 311: type = PokeType.Dragon; break;
                case 312: type = PokeType.Dark; break;
                case 313: type = PokeType.Steel; break;
                case 644: type = PokeType.Fairy; break;
            }
            // The type is rewritten even when it is Normal, so a usable but unlisted item forces
            // Normal.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)type);
        }

        // --- MULTI ATTACK ---
        private static EventHandlerTable[] ADD_MultiAttack()
        {
            return new[] { new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_MultiAttack } };
        }

        /// <summary>
        /// This is a pure mapping from item ID to type with a Normal fallback. The case order does
        /// not affect the result.
        /// </summary>
        private static PokeType MultiAttack_GetType(ushort item)
        {
            switch (item)
            {
                case 912: return PokeType.Fire;
                case 913: return PokeType.Water;
                case 915: return PokeType.Electric;
                case 914: return PokeType.Grass;
                case 917: return PokeType.Ice;
                case 904: return PokeType.Fighting;
                case 906: return PokeType.Poison;
                case 907: return PokeType.Ground;
                case 905: return PokeType.Flying;
                case 916: return PokeType.Psychic;
                case 909: return PokeType.Bug;
                case 908: return PokeType.Rock;
                case 910: return PokeType.Ghost;
                case 918: return PokeType.Dragon;
                case 919: return PokeType.Dark;
                case 911: return PokeType.Steel;
                case 920: return PokeType.Fairy;
            }
            return PokeType.Normal;
        }

        /// <summary>
        /// This follows the same flow as the item-type handler above, but uses a separate ID table
        /// through MultiAttack_GetType.
        /// </summary>
        private static void Handler_MultiAttack(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // An unusable item returns early and leaves WazaType untouched, instead of writing
            // Normal.
            if (!HandlerCommon.CheckItemUsable(args, pokeID)) return;
            
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            ushort itemId = unit.GetItem();
            PokeType type = MultiAttack_GetType(itemId);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)type);
        }

        // --- TECHNO BASTER ---
        private static EventHandlerTable[] ADD_TechnoBaster()
        {
            return new[] { new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_TechnoBaster } };
        }

        /// <summary>
        /// Both outputs are ref parameters, and unlisted item IDs leave them untouched. The
        /// caller's starting values, Normal and 0, therefore act as the fallback.
        /// </summary>
        private static void TechnoBaster_GetParam(ref PokeType type, ref byte effIndex, ushort item)
        {
            switch (item)
            {
                // Each of the four item IDs sets a type and a matching effect index from 1 to 4.
                case 116: type = PokeType.Water; effIndex = 1; break;
                case 117: type = PokeType.Electric; effIndex = 2; break;
                case 118: type = PokeType.Fire; effIndex = 3; break;
                case 119: type = PokeType.Ice; effIndex = 4; break;
            }
        }

        /// <summary>
        /// The type and the effect index are both rewritten, so the animation index stays
        /// consistent with the type chosen.
        /// </summary>
        private static void Handler_TechnoBaster(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // When the item is unusable, neither the type nor the effect index is changed.
            if (!HandlerCommon.CheckItemUsable(args, pokeID)) return;
            
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            ushort itemId = unit.GetItem();
            
            // These starting values are the result for any item not listed in
            // TechnoBaster_GetParam.
            PokeType type = PokeType.Normal;
            byte index = 0;
            TechnoBaster_GetParam(ref type, ref index, itemId);
            
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)type);
            var desc = new FromEventSetWazaEffectIndexDescription { EffectIndex = index };
            HandlerCommon.SetWazaEffectIndex(args, desc);
        }

        // --- MEZAMERU POWER ---
        private static EventHandlerTable[] ADD_MezameruPower()
        {
            return new[] { new EventHandlerTable() { EventId = EventID.WazaParam, Handler = Handler_MezameruPower_Type } };
        }

        /// <summary>
        /// The type is computed entirely by GetMezapaType for the user and written to WazaType;
        /// power is not touched.
        /// </summary>
        private static void Handler_MezameruPower_Type(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var type = HandlerCommon.GetMezapaType(args, pokeID);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)type);
        }

        // --- HATAKIOTOSU ---
        private static EventHandlerTable[] ADD_Hatakiotosu()
        {
            // The power bonus is applied on WazaPower, and the item removal runs after a real hit
            // on DamageprocEndHitReal.
            return new[] {
                new EventHandlerTable() { EventId = EventID.WazaPower, Handler = Handler_Hatakiotosu_WazaPow },
                new EventHandlerTable() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Hatakiotosu_EndHit }
            };
        }

        /// <summary>
        /// WazaPowerRatio is multiplied by an Fx32 1.5 when the target holds an item and
        /// CheckCantStealPoke allows taking it.
        /// </summary>
        private static void Handler_Hatakiotosu_WazaPow(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint tgID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var tg = HandlerCommon.GetUnitParam(args, tgID);
            // Both conditions are required. A held item that cannot be stolen gives no bonus, and
            // neither does an empty item slot.
            if (tg.GetItem() != 0 && !HandlerCommon.CheckCantStealPoke(args, (byte)pokeID, (byte)tgID))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(1.5f));
            }
        }

        /// <summary>
        /// The item removal looks up PokeIdTarget1 rather than PokeIdDef, so it acts on the first
        /// recorded target of the hit.
        /// </summary>
        private static void Handler_Hatakiotosu_EndHit(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint tgID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            // The steal check runs before the item is read, so a protected target keeps its item
            // and gets no message.
            if (!HandlerCommon.CheckCantStealPoke(args, (byte)pokeID, (byte)tgID))
            {
                var tg = HandlerCommon.GetUnitParam(args, tgID);
                // The item ID is read before SetItem clears it, so the success message can still
                // name the item that was lost.
                ushort item = tg.GetItem();
                if (item != 0)
                {
                    // Setting ItemID to 0 empties the target's item slot. UserPokeID records the
                    // attacker as the cause.
                    var itemDesc = new FromEventSetItemDescription { UserPokeID = (byte)pokeID, TargetPokeID = (byte)tgID, ItemID = 0 };
                    // Message 719 takes three arguments in this order: attacker, target and the
                    // removed item ID.
                    itemDesc.SuccessMessage.Setup(BattleStringType.Set, 719);
                    itemDesc.SuccessMessage.AddArg((int)pokeID);
                    itemDesc.SuccessMessage.AddArg((int)tgID);
                    itemDesc.SuccessMessage.AddArg(item);
                    HandlerCommon.SetItem(args, itemDesc);
                }
            }
        }

        // --- FUSHOKU GAS ---
        private static EventHandlerTable[] ADD_FushokuGas()
        {
            // The main handler runs on UncategorizeWaza. The other two handle a target that was
            // shielded by Migawari and the failure-message check that follows that case.
            return new[] {
                new EventHandlerTable() { EventId = EventID.UncategorizeWaza, Handler = Handler_FushokuGas },
                new EventHandlerTable() { EventId = EventID.MigawariTargetRemoved, Handler = Handler_FushokuGas_MigawariRemove },
                new EventHandlerTable() { EventId = EventID.CheckWazaFailedMsgEnableAfterMigawariTargetRemoved, Handler = Handler_FushokuGas_CheckWazaFailed }
            };
        }

        /// <summary>
        /// For each target index below TargetPokeCnt, the matching slot in valids is reset and then
        /// set to true only if the target holds an item that CheckCantStealPoke allows taking. The
        /// return value is true if any slot was set.
        /// </summary>
        private static bool FushokuGas_CheckValid(EventHandlerArgs args, uint attackerID, bool[] valids)
        {
            bool isValidAny = false;
            int cnt = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            // The loop index is a byte and is also the slot in valids, so slot i always refers to
            // the target returned by GetEventVarTarget for i.
            for (byte i = 0; i < cnt; i++)
            {
                // Each slot is reset to false before it is tested, so stale values in the array
                // cannot carry over.
                valids[i] = false;
                uint tgID = GetEventVarTarget(args, i);
                var unit = HandlerCommon.GetUnitParam(args, tgID);
                if (unit.GetItem() != 0)
                {
                    if (!HandlerCommon.CheckCantStealPoke(args, (byte)attackerID, (byte)tgID))
                    {
                        valids[i] = true;
                        isValidAny = true;
                    }
                }
            }
            return isValidAny;
        }

        /// <summary>
        /// Every target gets exactly one outcome: a valid slot loses its item with message 720, and
        /// any other slot gets message 721 naming that target.
        /// </summary>
        private static void FushokuGas_LostItem(EventHandlerArgs args, uint attackerID, bool[] valids)
        {
            // The target count is read again instead of being passed in, so it must match the
            // count CheckValid used for valids to line up.
            int cnt = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (byte i = 0; i < cnt; i++)
            {
                uint tgID = GetEventVarTarget(args, i);
                var unit = HandlerCommon.GetUnitParam(args, tgID);
                if (valids[i])
                {
                    var itemDesc = new FromEventSetItemDescription { UserPokeID = (byte)attackerID, TargetPokeID = (byte)tgID, ItemID = 0 };
                    itemDesc.SuccessMessage.Setup(BattleStringType.Set, 720);
                    itemDesc.SuccessMessage.AddArg((int)attackerID);
                    itemDesc.SuccessMessage.AddArg((int)tgID);
                    // The item is read before SetItem runs on the next line, so the message
                    // reports the item being removed.
                    itemDesc.SuccessMessage.AddArg(unit.GetItem());
                    HandlerCommon.SetItem(args, itemDesc);
                }
                else
                {
                    // Targets that had no item, or could not be stolen from, get a message instead
                    // of an item change.
                    var msgDesc = new FromEventMessageDescription { PokeID = (byte)attackerID };
                    msgDesc.Message.Setup(BattleStringType.Set, 721);
                    msgDesc.Message.AddArg((int)tgID);
                    HandlerCommon.Message(args, msgDesc);
                }
            }
        }

        /// <summary>
        /// CheckValid must run before LostItem. LostItem relies on the flags in valids and removes
        /// items, which would change any later validity check.
        /// </summary>
        private static void Handler_FushokuGas(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // The array has five slots, one per possible target index used by the two helpers.
            bool[] valids = new bool[5];
            bool isValidAny = FushokuGas_CheckValid(args, pokeID, valids);
            FushokuGas_LostItem(args, pokeID, valids);
            // ExcuseHit is forced to false after processing, overriding any earlier guaranteed-hit
            // setting.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ExcuseHit, false);
            // The result of the move is reported through MagicCoatUngokuded: true only if at least
            // one target lost an item.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.MagicCoatUngokuded, isValidAny);
        }

        /// <summary>
        /// When Migawari shields the defender, only message 721 naming that defender is shown; no
        /// item is touched.
        /// </summary>
        private static void Handler_FushokuGas_MigawariRemove(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            uint tgID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var msgDesc = new FromEventMessageDescription { PokeID = (byte)pokeID };
            msgDesc.Message.Setup(BattleStringType.Set, 721);
            msgDesc.Message.AddArg((int)tgID);
            HandlerCommon.Message(args, msgDesc);
        }

        /// <summary>
        /// Clearing WazaExecuteValid on this check marks the move's execution as invalid after a
        /// Migawari removal.
        /// </summary>
        private static void Handler_FushokuGas_CheckWazaFailed(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteValid, false);
        }

        // --- MAGIC COAT ---
        private static EventHandlerTable[] ADD_MagicCoat()
        {
            // The handlers cover these stages: the pre-execution check, the use itself, waiting
            // during the no-effect check, reflecting the move, and clean-up at the start of turn
            // check.
            return new[] {
                new EventHandlerTable() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_MagicCoat_ExeCheck },
                new EventHandlerTable() { EventId = EventID.UncategorizeWaza, Handler = Handler_MagicCoat },
                new EventHandlerTable() { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_MagicCoat_Wait },
                new EventHandlerTable() { EventId = EventID.WazaseqRefrect, Handler = Handler_MagicCoat_Reflect },
                new EventHandlerTable() { EventId = EventID.TurncheckBegin, Handler = Handler_MagicCoat_TurnCheck }
            };
        }

        /// <summary>
        /// The handler behaves differently depending on who acts. When the holder is acting, it
        /// checks turn order. When an opponent is acting, it checks whether the move can be
        /// bounced.
        /// </summary>
        private static void Handler_MagicCoat_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            if (atkPokeID == pokeID)
            {
                // This branch applies only when the holder moves last and the event's move ID
                // equals the handler's sub ID. Only then is DmgproEffTgwazaLocal rewritten to 36.
                if (HandlerCommon.CheckPokeOrderLast(args, pokeID) &&
                    HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) == HandlerCommon.GetSubID(args))
                {
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.DmgproEffTgwazaLocal, 36);
                }
            }
            else if (!HandlerCommon.IsFriendPokeID(args, pokeID, atkPokeID))
            {
                // Allies are skipped by IsFriendPokeID, so only opposing users' moves go through
                // MagicCoat_CheckSideEffWaza.
                HandlerCommon.MagicCoat_CheckSideEffWaza(args, pokeID);
            }
        }

        private static void Handler_MagicCoat(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // Work slot 6 acts as a once-only latch. After it is set to 1 below, repeated
            // UncategorizeWaza events for this holder return here without showing the message
            // again.
            if (HandlerCommon.GetWorkValue(args, 6) != 0) return;
            
            var msgDesc = new FromEventMessageDescription { PokeID = (byte)pokeID };
            msgDesc.Message.Setup(BattleStringType.Set, 722);
            msgDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msgDesc);
            
            // The latch is set after the message, and the success flag is raised through
            // MagicCoatUngokuded.
            HandlerCommon.SetWorkValue(args, 6, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.MagicCoatUngokuded, true);
        }

        /// <summary>
        /// The event is passed straight to MagicCoat_Wait without checking the Pokémon ID, so any
        /// filtering happens inside that call.
        /// </summary>
        private static void Handler_MagicCoat_Wait(EventHandlerArgs args, uint pokeID)
        {
            HandlerCommon.MagicCoat_Wait(args, pokeID);
        }

        private static void Handler_MagicCoat_Reflect(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // RewriteEventVar returns whether the rewrite took effect. MagicCoat_Reaction runs
            // only when ExcuseHit was actually set to true.
            if (HandlerCommon.RewriteEventVar(args, EventVarLabel.ExcuseHit, true))
            {
                HandlerCommon.MagicCoat_Reaction(args, pokeID);
            }
        }

        /// <summary>
        /// When turn check begins for the holder, RemoveFactor is called with these args. No other
        /// handler in this set calls it.
        /// </summary>
        private static void Handler_MagicCoat_TurnCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                HandlerCommon.RemoveFactor(args);
            }
        }
    }
}
