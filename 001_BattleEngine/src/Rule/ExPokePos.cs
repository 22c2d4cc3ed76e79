/*
 * Turns a position kind plus a base position into the concrete positions it covers, and from those
 * into the ids of living front units. ExpandPos chooses the single or double table by battle rule;
 * both tables write into a caller's four-slot buffer and return how many slots they filled.
 * ExpandExistPokeID runs the same expansion on a stack buffer, then filters the positions through
 * the container. A kind that a table does not list expands to nothing, giving a count of 0.
 */
#nullable disable annotations
using System;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Party;

namespace BattleEngine.Rule
{
    /// <summary>
    /// Extended position: a position type relative to a base position,
    /// which can be expanded into concrete positions.
    /// </summary>
    public struct ExPokePos
    {
        /// <summary>
        /// Which group of positions to produce, read relative to _basePos; the switch in each
        /// Expand method decides what each kind yields.
        /// </summary>
        private ExPosType _type;
        /// <summary>
        /// The reference position for opponent and friend lookups; AreaAll and FullAll ignore it.
        /// </summary>
        private PokePosition _basePos;

        /// <summary>
        /// Note that default(ExPokePos), and struct arrays, skip this constructor and leave both
        /// fields at their zero values instead of BasePos and Null.
        /// </summary>
        public ExPokePos()
        {
            _type = ExPosType.BasePos;
            _basePos = PokePosition.Null;
        }

        public ExPokePos(ExPosType type, PokePosition basePos)
        {
            _type = type;
            _basePos = basePos;
        }

        /// <summary>
        /// Expands into the positions it stands for; buf must hold 4. Returns how many were written.
        /// </summary>
        public byte ExpandPos(BattleRule rule, BattleMultiMode multiMode, Span<PokePosition> buf)
        {
            // Any rule other than Double, not only Single, takes the single-battle table.
            return rule == BattleRule.Double ? ExpandDouble(buf, multiMode) : ExpandSingle(buf, multiMode);
        }

        /// <summary>
        /// Expands into the ids of the creatures standing (alive) on those positions. Returns how
        /// many ids were written into pokeIDs.
        /// </summary>
        public byte ExpandExistPokeID(BattleRule rule, BattleMultiMode multiMode, DaldedorContainer pokeCon, Span<byte> pokeIDs)
        {
            // Four slots is the most any case writes (AreaAll or FullAll under Double), so the
            // buffer can never overflow.
            Span<PokePosition> pos = stackalloc PokePosition[4];
            byte posCount = ExpandPos(rule, multiMode, pos);
            byte num = 0;
            // Stops once pokeIDs is full, so a short destination silently drops the later
            // positions instead of throwing.
            for (int i = 0; i < posCount && num < pokeIDs.Length; i++)
            {
                var unit = pokeCon.GetFrontUnitData(pos[i]);
                // Empty and dead slots are skipped, so the returned count can be lower than
                // posCount; for example, four AreaAll positions with one fainted unit yield 3 ids.
                if (unit != null && !unit.IsDead())
                {
                    pokeIDs[num++] = unit.GetID();
                }
            }
            return num;
        }

        /// <summary>
        /// Single battles have one slot per side, so every enemy kind collapses to opponent index
        /// 0, and no kind yields more than two positions.
        /// </summary>
        private byte ExpandSingle(Span<PokePosition> buf, BattleMultiMode multiMode)
        {
            byte num = 0;
            switch (_type)
            {
                case ExPosType.AreaEnemy:
                case ExPosType.AreaOthers:
                case ExPosType.FullEnemy:
                    buf[num++] = DaldedorPositionHelper.GetOpponentPokePos(Core.Types.BattleRule.Single, multiMode, _basePos, 0);
                    break;
                case ExPosType.AreaMyTeam:
                    buf[num++] = _basePos;
                    break;
                case ExPosType.AreaAll:
                case ExPosType.FullAll:
                    // Fixed order, the first side's slot then the second's, whatever _basePos is.
                    buf[num++] = PokePosition.Pos1st0;
                    buf[num++] = PokePosition.Pos2nd0;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Double battles have two slots per side: opponents are fetched by index 0 and 1, and the
        /// partner by friend index 1.
        /// </summary>
        private byte ExpandDouble(Span<PokePosition> buf, BattleMultiMode multiMode)
        {
            byte num = 0;
            switch (_type)
            {
                case ExPosType.AreaEnemy:
                case ExPosType.FullEnemy:
                    buf[num++] = DaldedorPositionHelper.GetOpponentPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 0);
                    buf[num++] = DaldedorPositionHelper.GetOpponentPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                    break;
                case ExPosType.AreaOthers:
                    buf[num++] = DaldedorPositionHelper.GetOpponentPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 0);
                    buf[num++] = DaldedorPositionHelper.GetOpponentPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                    // The partner is appended after both opponents, giving three positions in all
                    // that exclude _basePos itself.
                    buf[num++] = DaldedorPositionHelper.GetFriendPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                    break;
                case ExPosType.AreaMyTeam:
                    {
                        var first = _basePos;
                        var second = DaldedorPositionHelper.GetFriendPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                        // Puts the lower byte value first, so callers get the pair in ascending
                        // position order whichever of the two _basePos is.
                        if ((byte)first > (byte)second)
                        {
                            var tmp = second;
                            second = first;
                            first = tmp;
                        }
                        buf[num++] = first;
                        buf[num++] = second;
                    }
                    break;
                // Both kinds yield only the partner, never _basePos.
                case ExPosType.NextFriends:
                case ExPosType.AreaFriends:
                    buf[num++] = DaldedorPositionHelper.GetFriendPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                    break;
                case ExPosType.FullFriends:
                    // Unlike AreaMyTeam this pair is not sorted: _basePos always comes first.
                    buf[num++] = _basePos;
                    buf[num++] = DaldedorPositionHelper.GetFriendPokePos(Core.Types.BattleRule.Double, multiMode, _basePos, 1);
                    break;
                case ExPosType.AreaAll:
                case ExPosType.FullAll:
                    buf[num++] = PokePosition.Pos1st0;
                    buf[num++] = PokePosition.Pos2nd0;
                    buf[num++] = PokePosition.Pos1st1;
                    buf[num++] = PokePosition.Pos2nd1;
                    break;
            }
            return num;
        }
    }
}
