/*
 * For a unit that has a default power-up reason, registers one factor whose only handler shows the
 * power-up effect when that unit enters. Remove takes the factor away again.
 */
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// 戦闘前から威力がデフォルトでアップしているポケモンのハンドラ。ランクは登場時の
    /// セットアップで上がっているので、ここでは入場したときにその演出を出す。
    /// </summary>
    public static class EventHandlerDefaultPowerUp
    {
        /// <summary>デフォルトパワーアップの演出ID</summary>
        private const ushort BTLEFF_DEFAULT_POWERUP = 0;

        private static readonly EventHandlerTable[] HandlerTable =
        {
            new(EventID.MemberInDefaultPowerup, Handler_MemberIn),
        };

        /// <summary>パワーアップしているポケモンならファクターを登録する</summary>
        public static void Add(EventSystem eventSystem, BattleUnit unit)
        {
            // Units whose reason is None get no factor. An existing factor for the same unit ID
            // blocks a second one, so repeated Add calls register at most one.
            if (unit.GetDefaultPowerUpDesc().Reason == DefaultPowerUpReason.None) return;
            if (eventSystem.GetFactorContainer().SeekFactor(EventFactorType.DefaultPowerUp, unit.GetID()) != null) return;
            eventSystem.AddFactor(EventFactorType.DefaultPowerUp, 0, EventPriority.DefaultPowerUp, 0, unit.GetID(),
                HandlerTable, (byte)HandlerTable.Length);
        }

        public static void Remove(EventSystem eventSystem, BattleUnit unit)
        {
            EventFactor? factor;
            // Seeks again after each removal, so every DefaultPowerUp factor for this unit is
            // removed and not only the first one.
            while ((factor = eventSystem.GetFactorContainer().SeekFactor(EventFactorType.DefaultPowerUp, unit.GetID())) != null)
            {
                eventSystem.RemoveFactor(factor);
            }
        }

        private static void Handler_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            // This handler runs for every DefaultPowerUp factor on this event, so it acts only
            // when the event's PokeId is its own owner.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var desc = new FromEventAddViewEffectDescription
            {
                EffectNo = BTLEFF_DEFAULT_POWERUP,
                Pos_From = HandlerCommon.PokeIDtoPokePos(args, pokeID),
                TargetPokeID = (byte)pokeID,
            };
            HandlerCommon.AddViewEffect(args, desc);
        }
    }
}
