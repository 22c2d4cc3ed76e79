/*
 * Answers battle questions about positions, sides, clients and unit ids by combining the current
 * rule and multi mode from an IBattleEnvContext with the static DaldedorPositionHelper and
 * BattleRuleHelper. Id lookups go through the context's PokeIDManager, and positions of units come
 * from its PosPoke. Nothing is cached: each call reads the context again, so a multi-mode change
 * on the owning environment affects the very next answer. The class also prepares and resets
 * Iryuuzyon view data for the bench members of a party.
 */
using BattleEngine.Core.Types;
using BattleEngine.Recorder;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Party;
using PokePara = BattleEngine.Daldedor.Unit.PokeParam;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// バトル用ユーティリティ求値クラス
    /// </summary>
    public class BattleEnvUtil : BattleEngine.Recorder.IBattleEnvUtil
    {
        /// <summary>
        /// The owning environment; several methods here are called back by it during construction
        /// and Initialize.
        /// </summary>
        private readonly IBattleEnvContext _ctx;

        private const byte ClientNull = 5;

        public BattleEnvUtil(IBattleEnvContext context)
        {
            _ctx = context;
        }

        public byte PokeIdToClientId(byte pokeId) => _ctx.GetPokeIDManager().PokeIdToClientId(pokeId);

        public bool IsFriendPokeId(byte pokeId1, byte pokeId2)
        {
            // Friendship is decided per client: both ids are mapped to client ids, which the rule
            // then compares.
            byte c1 = PokeIdToClientId(pokeId1);
            byte c2 = PokeIdToClientId(pokeId2);
            return IsFriendClientId(c1, c2);
        }

        public bool IsFriendClientId(byte clientId1, byte clientId2) =>
            BattleRuleHelper.IsFriendClient(_ctx.Rule, clientId1, clientId2);

        public byte BtlPosToClientId(PokePosition pos) =>
            DaldedorPositionHelper.GetPosCoverClientId(_ctx.Rule, _ctx.MultiMode, pos);

        public void BtlPosToClientIdAndPosIdx(PokePosition pos, out byte clientId, out byte posIdx)
        {
            clientId = BtlPosToClientId(pos);
            posIdx = DaldedorPositionHelper.PosToSidePosIndex(_ctx.Rule, _ctx.MultiMode, pos);
        }

        /// <summary>
        /// Calls the same helper with the same arguments as IsPokePosExist, so the two return
        /// identical results.
        /// </summary>
        public bool IsFrontPos(PokePosition pos) =>
            DaldedorPositionHelper.IsPokePosExist(_ctx.Rule, _ctx.MultiMode, pos);

        public bool IsPokePosExist(PokePosition pos) =>
            DaldedorPositionHelper.IsPokePosExist(_ctx.Rule, _ctx.MultiMode, pos);

        public byte GetClientPokeId(byte clientId, uint pokeIndex) => _ctx.GetPokeIDManager().GetClientPokeId(clientId, (byte)pokeIndex);

        public byte PokeIdToStartMemberIndex(byte pokeId) => _ctx.GetPokeIDManager().PokeIdToStartMemberIndex(pokeId);

        public BattleSide PokeIdToSide(byte pokeId)
        {
            byte clientId = PokeIdToClientId(pokeId);
            return GetClientSide(clientId);
        }

        public BattleSide GetOpponentSide(BattleSide side) =>
            DaldedorPositionHelper.GetOpponentSide(_ctx.Rule, side);

        public BattleSide PokeIdToOpponentSide(byte pokeId) =>
            GetOpponentSide(PokeIdToSide(pokeId));

        public PokePosition PokeIdToPokePos(byte pokeId) => _ctx.GetPosPoke().GetPokeExistPos(pokeId);

        public byte GetPosCoverClientId(PokePosition pos) => BtlPosToClientId(pos);

        public PokePosition GetClientPokePos(byte clientId, byte posIdx)
        {
            BattleSide side = GetClientSide(clientId);
            return DaldedorPositionHelper.GetSidePos(_ctx.Rule, _ctx.MultiMode, side, posIdx);
        }

        public BattleRule GetRule() => _ctx.Rule;
        public BattleMultiMode GetMultiMode() => _ctx.MultiMode;

        public BattleSide GetClientSide(byte clientId) =>
            DaldedorPositionHelper.GetClientSide(_ctx.Rule, clientId);

        public int GetFrontPosNum(byte clientId)
        {
            BattleSide side = GetClientSide(clientId);
            return DaldedorPositionHelper.GetFrontPosNum(_ctx.Rule, _ctx.MultiMode, side);
        }

        public int GetClientCoverPosNum(byte clientId) =>
            DaldedorPositionHelper.GetClientCoverPosNum(_ctx.Rule, _ctx.MultiMode, clientId);

        public bool IsExistClient(byte clientId) =>
            BattleRuleHelper.IsClientExist(_ctx.Rule, _ctx.MultiMode, clientId);

        /// <summary>
        /// Any mode other than Single counts as multi.
        /// </summary>
        public bool IsMultiMode() => _ctx.MultiMode != BattleMultiMode.Single;

        public byte GetEnemyClientNum(byte clientId) =>
            BattleRuleHelper.GetEnemyClientNum(_ctx.Rule, _ctx.MultiMode, clientId);

        public PokePosition GetOpponentPokePos(PokePosition basePos, byte idx) =>
            DaldedorPositionHelper.GetOpponentPokePos(_ctx.Rule, _ctx.MultiMode, basePos, idx);

        public PokePosition GetFriendPokePos(PokePosition basePos, byte idx) =>
            DaldedorPositionHelper.GetFriendPokePos(_ctx.Rule, _ctx.MultiMode, basePos, idx);

        public bool IsFriendPokePos(PokePosition pos1, PokePosition pos2) =>
            DaldedorPositionHelper.IsFriendPokePos(_ctx.Rule, _ctx.MultiMode, pos1, pos2);

        public PokePosition GetFacedPokePos(PokePosition pos) =>
            DaldedorPositionHelper.GetFacedPokePos(_ctx.Rule, _ctx.MultiMode, pos);

        public BattleSide PosToSide(PokePosition pos) =>
            DaldedorPositionHelper.PosToSide(_ctx.Rule, _ctx.MultiMode, pos);

        public byte BtlPosToPosIdx(PokePosition pos) =>
            DaldedorPositionHelper.PosToSidePosIndex(_ctx.Rule, _ctx.MultiMode, pos);

        /// <summary>
        /// Uses friend index 0 and the same helper call as GetFriendClientId, so the two give the
        /// same answer for the same client.
        /// </summary>
        public byte GetPlayerFriendClientId(byte myClientId) =>
            BattleRuleHelper.GetFriendClientId(_ctx.Rule, _ctx.MultiMode, myClientId, 0);

        /// <summary>
        /// Client 0 is taken as the player's client here, as it is in IsPlayerSide and in the
        /// single-argument GetEnemyClientId.
        /// </summary>
        public byte GetPlayerFriendClientId() => GetPlayerFriendClientId((byte)0);

        public byte GetFriendClientId(byte clientId) =>
            BattleRuleHelper.GetFriendClientId(_ctx.Rule, _ctx.MultiMode, clientId, 0);

        public byte GetEnemyClientId(byte myClientId, byte idx) =>
            BattleRuleHelper.GetOpponentClientId(_ctx.Rule, _ctx.MultiMode, myClientId, idx);

        public byte GetEnemyClientId(byte idx) => GetEnemyClientId((byte)0, idx);

        public byte GetOpponentClientId(byte clientId, byte idx) =>
            BattleRuleHelper.GetOpponentClientId(_ctx.Rule, _ctx.MultiMode, clientId, idx);

        public int GetOpponentFrontPosNum(byte clientId)
        {
            BattleSide side = GetOpponentSide(GetClientSide(clientId));
            return DaldedorPositionHelper.GetFrontPosNum(_ctx.Rule, _ctx.MultiMode, side);
        }

        public byte GetClientFrontPosCount(byte clientId) =>
            (byte)DaldedorPositionHelper.GetClientCoverPosNum(_ctx.Rule, _ctx.MultiMode, clientId);

        /// <summary>
        /// Bench members start right after the covered front positions; for example, a client
        /// covering 2 positions has its first bench index at 2.
        /// </summary>
        public byte GetClientBenchPosIndex(byte clientId) => GetClientFrontPosCount(clientId);

        public bool IsPlayerSide(BattleSide side)
        {
            BattleSide playerSide = GetClientSide(0);
            return DaldedorPositionHelper.IsPlayerSide(playerSide, side);
        }

        public bool IsSideExist(BattleSide side) =>
            DaldedorPositionHelper.IsSideExist(_ctx.Rule, side);

        public byte ExpandSide(BattleSide[] expandSide, BattleSide side) =>
            DaldedorPositionHelper.ExpandSide(expandSide, _ctx.Rule, side);

        public bool IsOpponentClientId(byte clientId1, byte clientId2) =>
            BattleRuleHelper.IsOpponentClient(_ctx.Rule, clientId1, clientId2);

        public bool IsClientTrainerExist(byte clientId) =>
            BattleRuleHelper.IsClientTrainer(_ctx.Rule, _ctx.Competitor, clientId);

        public byte BtlPosToViewPos(PokePosition pos, PokePosition myOrgPos) => (byte)pos;

        /// <summary>
        /// Battle and view positions share numbering: both overloads and ViewPosToBtlPos are plain
        /// casts, so a round trip returns the input.
        /// </summary>
        public byte BtlPosToViewPos(PokePosition pos) => (byte)pos;

        public PokePosition ViewPosToBtlPos(byte vpos) => (PokePosition)vpos;

        public byte PokeIdToViewPos(byte pokeId)
        {
            PokePosition pos = PokeIdToPokePos(pokeId);
            return BtlPosToViewPos(pos);
        }

        /// <summary>
        /// Only bench members (index ≥ covered position count) are visited. An Iryuuzyon member
        /// placed before the target index takes the target member's id as its view source; one at
        /// or after it is disabled. With 1 covered position and target index 4, member 2 gets
        /// member 4's id, and member 5 is disabled.
        /// </summary>
        public void SetIllusionForParty(BattleParty party, byte clientId)
        {
            int illusionTargetIdx = party.GetIllusionTargetMemberIndex();

            int sidePosNum = GetClientCoverPosNum(clientId);

            for (int i = sidePosNum; i < party.GetMemberCount(); i++)
            {
                PokePara pp = party.GetMemberDaldedorData((byte)i);

                if (pp == null) continue;

                if (pp.GetEffectiveTokuseiNo() == BattleEngine.Core.Types.TokuseiNo.Iryuuzyon)
                {
                    if (i < illusionTargetIdx)
                    {
                        var srcUnit = party.GetMemberDataConst((byte)illusionTargetIdx);
                        // If the target slot is empty, the member keeps its current view source.
                        if (srcUnit != null)
                        {
                            byte srcPokeID = srcUnit.GetID();
                            pp.SetViewSrcPokeID(srcPokeID);
                        }
                    }
                    else
                    {
                        pp.FakeDisable();
                    }
                }
            }
        }

        /// <summary>
        /// Disables Iryuuzyon on every bench member. The check uses GetTokuseiNo here, while
        /// SetIllusionForParty uses GetEffectiveTokuseiNo.
        /// </summary>
        public void ResetIllusionForParty(BattleParty party, byte clientId)
        {
            int sidePosNum = GetClientCoverPosNum(clientId);

            int partyMaxMember = party.GetMemberCount();
            for (int i = sidePosNum; i < partyMaxMember; i++)
            {
                PokePara pp = party.GetMemberDaldedorData((byte)i);
                if (pp == null) continue;

                if (pp.GetTokuseiNo() == BattleEngine.Core.Types.TokuseiNo.Iryuuzyon)
                {
                    pp.FakeDisable();
                }
            }
        }

        /// <summary>
        /// Same front-position count as GetFrontPosNum, but keyed by side rather than by client.
        /// </summary>
        private int GetSidePosNum(BattleSide side) =>
            DaldedorPositionHelper.GetFrontPosNum(_ctx.Rule, _ctx.MultiMode, side);

        private byte GetClientNum() =>
            BattleRuleHelper.GetClientNum(_ctx.Rule, _ctx.MultiMode);

        /// <summary>
        /// Number of clients on one side under the current rule and multi mode.
        /// </summary>
        private byte GetClientNumForSide(BattleSide side) =>
            DaldedorPositionHelper.GetClientNumForSide(_ctx.Rule, _ctx.MultiMode, side);
    }
}
