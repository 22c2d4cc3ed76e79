/*
 * Event handlers for one group of held items, each registered through an ADD_ method that returns
 * its handler table and entry count. Most of the items only forward to CommonWeakAffRelieve with a
 * fixed PokeType. The rest work in two stages. First a reaction handler checks the current event
 * and, if it qualifies, calls ItemPushRun or UseItemEquip. Then a separate Use handler applies the
 * effect (a message, an accuracy boost, damage or a rank change) and sets DamageDeadEnd, in most
 * cases only when that effect succeeds. State between the stages travels through event variables
 * and work-value slots, such as slot 0 holding the attacker ID plus one for JapoNomi.
 */
using System;
using BattleEngine.Core;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Event.Handler
{
    // 持ち物関連ハンドラ
    public static partial class EventHandlerItem
    {
        /// <summary>
        /// The length is cast to byte, so the count returned with each table is only correct while
        /// the table has at most 255 entries. Every ADD_ method below has this same shape.
        /// </summary>
        private static ValueTuple<EventHandlerTable[], byte> ADD_YopuNomi()
        {
            return (YopuNomiTable, (byte)YopuNomiTable.Length);
        }
        private static void Handler_YopuNomi( EventHandlerArgs args, uint pokeID )
        {
            // These one-line handlers differ only in the PokeType, and in one case the flag, that
            // they pass to CommonWeakAffRelieve.
            CommonWeakAffRelieve( args, pokeID, PokeType.Fighting, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_BiarNomi()
        {
            return (BiarNomiTable, (byte)BiarNomiTable.Length);
        }
        private static void Handler_BiarNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Poison, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_SyukaNomi()
        {
            return (SyukaNomiTable, (byte)SyukaNomiTable.Length);
        }
        private static void Handler_SyukaNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Ground, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_BakouNomi()
        {
            return (BakouNomiTable, (byte)BakouNomiTable.Length);
        }
        private static void Handler_BakouNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Flying, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_UtanNomi()
        {
            return (UtanNomiTable, (byte)UtanNomiTable.Length);
        }
        private static void Handler_UtanNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Psychic, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_TangaNomi()
        {
            return (TangaNomiTable, (byte)TangaNomiTable.Length);
        }
        private static void Handler_TangaNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Bug, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_YorogiNomi()
        {
            return (YorogiNomiTable, (byte)YorogiNomiTable.Length);
        }
        private static void Handler_YorogiNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Rock, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_KasibuNomi()
        {
            return (KasibuNomiTable, (byte)KasibuNomiTable.Length);
        }
        private static void Handler_KasibuNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Ghost, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_HabanNomi()
        {
            return (HabanNomiTable, (byte)HabanNomiTable.Length);
        }
        private static void Handler_HabanNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Dragon, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_NamoNomi()
        {
            return (NamoNomiTable, (byte)NamoNomiTable.Length);
        }
        private static void Handler_NamoNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Dark, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_RiribaNomi()
        {
            return (RiribaNomiTable, (byte)RiribaNomiTable.Length);
        }
        private static void Handler_RiribaNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Steel, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_HozuNomi()
        {
            return (HozuNomiTable, (byte)HozuNomiTable.Length);
        }
        private static void Handler_HozuNomi( EventHandlerArgs args, uint pokeID )
        {
            // This is the only call in the group that passes true as the last argument; all the
            // others pass false alongside their own PokeType.
            CommonWeakAffRelieve( args, pokeID, PokeType.Normal, true );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_RozeruNomi()
        {
            return (RozeruNomiTable, (byte)RozeruNomiTable.Length);
        }
        private static void Handler_RozeruNomi( EventHandlerArgs args, uint pokeID )
        {
            CommonWeakAffRelieve( args, pokeID, PokeType.Fairy, false );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_IbanNomi()
        {
            return (IbanNomiTable, (byte)IbanNomiTable.Length);
        }
        private static void Handler_IbanNomi_SpPriorityCheck( EventHandlerArgs args, uint pokeID )
        {
            // The guards must all pass before anything changes. SpPriority must be exactly 1, the
            // event must concern this pokeID, the holder must still have actions left, and
            // CommonDamageReactCheckCore must pass with 4u as its parameter.
            if( HandlerCommon.GetEventVar( args, EventVarLabel.SpPriority ) != 1 ) return;
            if( !IsPOKEID( args, pokeID ) ) return;
            if( HandlerCommon.IsAllActDoneByPokeID( args, pokeID ) ) return;
            if( !CommonDamageReactCheckCore( args, pokeID, 4u ) ) return;
            // The item is pushed only if RewriteEventVar reports that the change to 2 took effect.
            // If the rewrite is rejected, ItemPushRun is skipped, which keeps the priority change
            // and the item run tied together.
            if( HandlerCommon.RewriteEventVar( args, EventVarLabel.SpPriority, 2 ) )
            {
                ItemPushRun( args, pokeID );
            }
        }
        private static void Handler_IbanNomi_Use( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            
            // Builds a Set-type message whose two arguments are the holder ID and the item ID
            // taken from GetSubID.
            FromEventMessageDescription desc = new FromEventMessageDescription();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup( BattleStringType.Set, 0 );
            desc.Message.AddArg( (int)pokeID );
            desc.Message.AddArg( HandlerCommon.GetSubID( args ) );
            HandlerCommon.Message( args, desc );
            
            // Unlike the other Use handlers in this group, this one sets DamageDeadEnd without
            // checking any result. It then clears work slot 0 to 0.
            HandlerCommon.RewriteEventVar( args, EventVarLabel.DamageDeadEnd, true );
            HandlerCommon.SetWorkValue( args, 0, 0 );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_MikuruNomi()
        {
            return (MikuruNomiTable, (byte)MikuruNomiTable.Length);
        }
        private static void Handler_MikuruNomi_Reaction( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            // The threshold comes from the item's Attack parameter, truncated to byte. Reaction
            // uses CommonDamageReactCheck, while MemberIn and ActProcEnd use the Core variant, so
            // a change to either check only affects its own paths.
            byte itemParam = (byte)CommonGetItemParam( args, ItemParamId.Attack );
            if( CommonDamageReactCheck( args, pokeID, itemParam ) ) ItemPushRun( args, pokeID );
        }
        private static void Handler_MikuruNomi_MemberIn( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            byte itemParam = (byte)CommonGetItemParam( args, ItemParamId.Attack );
            if( CommonDamageReactCheckCore( args, pokeID, itemParam ) ) ItemPushRun( args, pokeID );
        }
        private static void Handler_MikuruNomi_ActProcEnd( EventHandlerArgs args, uint pokeID )
        {
            // Entering the field and the end of an action run the same check, so changing MemberIn
            // also changes this path.
            Handler_MikuruNomi_MemberIn( args, pokeID );
        }
        private static void Handler_MikuruNomi_Use( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            
            // Sets the strength of the accuracy boost: 140 when KinomiEffectUp is nonzero,
            // otherwise 120. It is stored through MakePermanentParam together with pokeID.
            ushort val = (ushort)( HandlerCommon.GetEventVar( args, EventVarLabel.KinomiEffectUp ) != 0 ? 140 : 120 );
            
            AddSickDescription desc = new AddSickDescription();
            desc.PokeID = (byte)pokeID;
            // Source and target are both the holder, so the boost applies to the holder itself.
            desc.TargetPokeID = (byte)pokeID;
            desc.SickID = WazaSick.AccuracyBoost;
            desc.SickCont = SickCont.MakePermanentParam( pokeID, val );
            desc.SpecialMessage.Setup( BattleStringType.Set, 0 );
            desc.SpecialMessage.AddArg( (int)pokeID );
            desc.SpecialMessage.AddArg( HandlerCommon.GetSubID( args ) );
            
            // DamageDeadEnd is rewritten only when AddSick reports success, so a refused status
            // leaves it unchanged.
            bool success = HandlerCommon.AddSick( args, desc );
            if( success )
            {
                HandlerCommon.RewriteEventVar( args, EventVarLabel.DamageDeadEnd, true );
            }
        }
        private static void Handler_MikuruNomi_UseTmp( EventHandlerArgs args, uint pokeID )
        {
            // Runs the full Use path only when work slot 6 holds a nonzero value; when it is 0
            // this call does nothing.
            if( HandlerCommon.GetWorkValue( args, 6 ) != 0 )
            {
                Handler_MikuruNomi_Use( args, pokeID );
            }
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_JapoNomi()
        {
            return (JapoNomiTable, (byte)JapoNomiTable.Length);
        }
        private static void Handler_JapoNomi_Damage( EventHandlerArgs args, uint pokeID )
        {
            CommonJapoRenbuReaction( args, pokeID, WazaDamageType.Physic );
        }
        private static void Handler_JapoNomi_Use( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            
            // Slot 0 holds the attacker ID plus one, written by CommonJapoRenbuReaction, so 0
            // means no attacker was recorded. For example, attacker 3 is stored as 4 and read back
            // here as idx 3.
            int j = HandlerCommon.GetWorkValue( args, 0 );
            if( j == 0 ) return;
            
            uint idx = (uint)( j - 1 );
            BattleUnit unit = HandlerCommon.GetUnitParam( args, idx );
            
            // If the attacker is already dead, no damage is dealt and DamageDeadEnd is left
            // untouched.
            if( unit.IsDead() ) return;
            
            byte itemParam = (byte)CommonGetItemParam( args, ItemParamId.Attack );
            // With KinomiEffectUp set, the parameter is halved with a floor of 1. For example, 8
            // becomes 4, while 1 becomes 0 and is raised back to 1, so QuotMaxHP never receives
            // zero.
            if( HandlerCommon.GetEventVar( args, EventVarLabel.KinomiEffectUp ) != 0 )
            {
                itemParam = (byte)( itemParam / 2 );
                if( itemParam == 0 ) itemParam = 1;
            }
            
            FromEventDamageDescription desc = new FromEventDamageDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)idx;
            // Damage is derived from the attacker's original max HP rather than its current one,
            // and the result is truncated to ushort.
            desc.Damage = (ushort)BattleCalcHelpers.QuotMaxHP( unit.GetOriginalMaxHP(), itemParam );
            desc.DamageCause = DamageCause.OaksFruitBerry;
            desc.DamageCausePokeID = (byte)pokeID;
            desc.DisableDeadProcess = true;
            desc.SuccessMessage.Setup( BattleStringType.Set, 0 );
            // The message arguments are ordered target, holder, then item ID, which differs from
            // the holder-first order used by the other messages in this group.
            desc.SuccessMessage.AddArg( (int)idx );
            desc.SuccessMessage.AddArg( (int)pokeID );
            desc.SuccessMessage.AddArg( HandlerCommon.GetSubID( args ) );
            
            bool success = HandlerCommon.Damage( args, desc );
            if( success )
            {
                HandlerCommon.RewriteEventVar( args, EventVarLabel.DamageDeadEnd, true );
            }
        }

        private static void CommonJapoRenbuReaction( EventHandlerArgs args, uint pokeID, WazaDamageType dmgType )
        {
            // Acts only when the holder is the defender and GetMIGAWARI_FLAG is false. Moves that
            // IsDelayAttackWaza picks out are skipped as well.
            if( !IsPOKEID_DEF( args, pokeID ) || GetMIGAWARI_FLAG( args ) ) return;
            
            WazaNo waza = (WazaNo)(ushort)HandlerCommon.GetEventVar( args, EventVarLabel.WazaId );
            if( HandlerCommon.GetBattleCalc( args ).IsDelayAttackWaza( waza ) ) return;
            
            // JapoNomi passes Physic and RenbuNomi passes Special, so this comparison is the only
            // point where the two reactions differ.
            if( HandlerCommon.GetEventVar_DAMAGE_TYPE( args ) == dmgType )
            {
                HandlerCommon.SetRecallEnable( args );
                // Stores the attacker ID plus one so that 0 can mean no attacker.
                // Handler_JapoNomi_Use subtracts one before looking the unit up.
                HandlerCommon.SetWorkValue( args, 0, (int)GetPOKEID_ATK( args ) + 1 );
                
                UseItemEquipDescription desc = new UseItemEquipDescription();
                desc.UserPokeID = (byte)pokeID;
                desc.IsUseDead = true;
                HandlerCommon.UseItemEquip( args, desc );
            }
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_RenbuNomi()
        {
            return (RenbuNomiTable, (byte)RenbuNomiTable.Length);
        }
        private static void Handler_RenbuNomi_Damage( EventHandlerArgs args, uint pokeID )
        {
            CommonJapoRenbuReaction( args, pokeID, WazaDamageType.Special );
        }

        private static ValueTuple<EventHandlerTable[], byte> ADD_AkkiNomi()
        {
            return (AkkiNomiTable, (byte)AkkiNomiTable.Length);
        }
        private static void Handler_AkkiNomi_DmgReaction( EventHandlerArgs args, uint pokeID )
        {
            // Triggers only for physical damage aimed at this pokeID, and only while
            // IsRankEffectValid accepts a one-step Defence rank change. Otherwise no item is run.
            if( !HandlerCommon.CheckTargetPokeID( args, pokeID ) ) return;
            if( HandlerCommon.GetEventVar_DAMAGE_TYPE( args ) != WazaDamageType.Physic ) return;
            
            BattleUnit unit = HandlerCommon.GetUnitParam( args, pokeID );
            if( unit.IsRankEffectValid( ValueID.DefenceRank, 1 ) )
            {
                ItemPushRun( args, pokeID );
            }
        }
        private static void Handler_AkkiNomi_Use( EventHandlerArgs args, uint pokeID )
        {
            if( !IsPOKEID( args, pokeID ) ) return;
            
            BattleUnit unit = HandlerCommon.GetUnitParam( args, pokeID );
            ValueID rankType = ValueID.DefenceRank;
            // The volume is 2 with KinomiEffectUp and 1 without it. Validity is checked again with
            // this volume because the reaction handler only checked a volume of 1.
            int volume = HandlerCommon.GetEventVar( args, EventVarLabel.KinomiEffectUp ) != 0 ? 2 : 1;
            
            if( !unit.IsRankEffectValid( rankType, volume ) ) return;
            
            FromEventRankEffectDescription desc = new FromEventRankEffectDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            // The cast goes through int, so ValueID.DefenceRank and the WazaRankEffect member it
            // maps to must share the same numeric value.
            desc.RankType = (WazaRankEffect)( (int)rankType );
            desc.RankVolume = (sbyte)volume;
            desc.TargetPokeID[0] = (byte)pokeID;
            desc.ItemID = HandlerCommon.GetSubID( args );
            
            bool success = HandlerCommon.RankEffect( args, desc );
            // If RankEffect fails, DamageDeadEnd is left as it was.
            if( !success ) return;
            
            HandlerCommon.RewriteEventVar( args, EventVarLabel.DamageDeadEnd, true );
        }
    }
}
