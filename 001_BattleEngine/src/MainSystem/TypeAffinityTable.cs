/*
 * Looks up a type-against-type multiplier in a fixed 18×18 table and combines two such multipliers
 * into one. CalcAffinity reads a single cell, using its first argument as the row and its second
 * as the column. MulAffinity merges two results, so a caller can fold several lookups into one
 * value. The table is read-only shared state, and the calls need no particular order.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.MainSystem
{
    public static class TypeAffinityTable
    {
        /// <summary>
        /// Short aliases keep each table row readable: Z, H, N and D stand for Times0, Times1_2,
        /// Times1 and Times2.
        /// </summary>
        private static class A
        {
            public const BattleTypeAffinity Z = BattleTypeAffinity.Times0;
            public const BattleTypeAffinity H = BattleTypeAffinity.Times1_2;
            public const BattleTypeAffinity N = BattleTypeAffinity.Times1;
            public const BattleTypeAffinity D = BattleTypeAffinity.Times2;
        }

        /// <summary>
        /// The row index is the byte value of CalcAffinity's first argument and the column index is
        /// that of its second, so reordering PokeType shifts every lookup.
        /// </summary>
        private static readonly BattleTypeAffinity[,] Chart = new BattleTypeAffinity[18, 18]
        {
            {A.N,A.N,A.N,A.N,A.N,A.H,A.N,A.Z,A.H,A.N,A.N,A.N,A.N,A.N,A.N,A.N,A.N,A.N},
            {A.D,A.N,A.H,A.H,A.N,A.D,A.H,A.Z,A.D,A.N,A.N,A.N,A.N,A.H,A.D,A.N,A.D,A.H},
            {A.N,A.D,A.N,A.N,A.N,A.H,A.D,A.N,A.H,A.N,A.N,A.D,A.H,A.N,A.N,A.N,A.N,A.N},
            {A.N,A.N,A.N,A.H,A.H,A.H,A.N,A.H,A.Z,A.N,A.N,A.D,A.N,A.N,A.N,A.N,A.N,A.D},
            {A.N,A.N,A.Z,A.D,A.N,A.D,A.H,A.N,A.D,A.D,A.N,A.H,A.D,A.N,A.N,A.N,A.N,A.N},
            {A.N,A.H,A.D,A.N,A.H,A.N,A.D,A.N,A.H,A.D,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.N},
            {A.N,A.H,A.H,A.H,A.N,A.N,A.N,A.H,A.H,A.H,A.N,A.D,A.N,A.D,A.N,A.N,A.D,A.H},
            {A.Z,A.N,A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.H,A.N},
            {A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.H,A.H,A.H,A.N,A.H,A.N,A.D,A.N,A.N,A.D},
            {A.N,A.N,A.N,A.N,A.N,A.H,A.D,A.N,A.D,A.H,A.H,A.D,A.N,A.N,A.D,A.H,A.N,A.N},
            {A.N,A.N,A.N,A.N,A.D,A.D,A.N,A.N,A.N,A.D,A.H,A.H,A.N,A.N,A.N,A.H,A.N,A.N},
            {A.N,A.N,A.H,A.H,A.D,A.D,A.H,A.N,A.H,A.H,A.D,A.H,A.N,A.N,A.N,A.H,A.N,A.N},
            {A.N,A.N,A.D,A.N,A.Z,A.N,A.N,A.N,A.N,A.N,A.D,A.H,A.H,A.N,A.N,A.H,A.N,A.N},
            {A.N,A.D,A.N,A.D,A.N,A.N,A.N,A.N,A.H,A.N,A.N,A.N,A.N,A.H,A.N,A.N,A.Z,A.N},
            {A.N,A.N,A.D,A.N,A.D,A.N,A.N,A.N,A.H,A.H,A.H,A.D,A.N,A.N,A.H,A.D,A.N,A.N},
            {A.N,A.N,A.N,A.N,A.N,A.N,A.N,A.N,A.H,A.N,A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.Z},
            {A.N,A.H,A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.N,A.N,A.N,A.D,A.N,A.N,A.H,A.H},
            {A.N,A.D,A.N,A.H,A.N,A.N,A.N,A.N,A.H,A.H,A.N,A.N,A.N,A.N,A.N,A.D,A.D,A.N}
        };

        public static BattleTypeAffinity CalcAffinity(PokeType wazaType, PokeType pokeType)
        {
            int wazaIndex = (byte)wazaType;
            int pokeIndex = (byte)pokeType;
            // A type whose byte value is 18 or more returns Times1 instead of indexing past the
            // array and throwing.
            if (wazaIndex < 0 || wazaIndex >= 18 || pokeIndex < 0 || pokeIndex >= 18)
            {
                return BattleTypeAffinity.Times1;
            }
            return Chart[wazaIndex, pokeIndex];
        }

        public static BattleTypeAffinity MulAffinity(BattleTypeAffinity aff1, BattleTypeAffinity aff2)
        {
            // A zero on either side decides the result before any arithmetic runs.
            if (aff1 == BattleTypeAffinity.Times0 || aff2 == BattleTypeAffinity.Times0)
            {
                return BattleTypeAffinity.Times0;
            }

            // Adds the two byte values and subtracts 7; for example, bytes 8 and 9 give 10.
            int logVal = (byte)aff1 + (byte)aff2 - 7;

            // Clamps the sum into 1 to 13, so bytes 12 and 12 give 17, which is stored as 13.
            if (logVal < 1)
                logVal = 1;
            else if (logVal >= 14)
                logVal = 13;

            return (BattleTypeAffinity)(byte)logVal;
        }
    }
}
