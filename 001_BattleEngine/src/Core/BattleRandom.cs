/*
 * Generates repeatable battle random numbers from a 64-bit seed. Initialize must run first: it
 * scrambles the seed into the xorshift state that Next advances on each draw. GetValue reduces
 * each output into the range the caller asks for.
 */
namespace BattleEngine
{
    /// <summary>
    /// バトル用の乱数。同じ種からは同じ並びを返す（xorshift64*）。
    /// </summary>
    public class BattleRandom
    {
        private ulong _seed;
        private ulong _state;

        /// <summary>時刻から種を決めて初期化する</summary>
        public void Initialize()
        {
            // Seeding from the clock means runs do not repeat.
            Initialize((ulong)System.DateTime.UtcNow.Ticks);
        }

        public void Initialize(ulong seed)
        {
            _seed = seed;
            // 0 の状態からは 0 しか出ないので、種を一度かき混ぜる（SplitMix64）
            ulong z = seed + 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            _state = z ^ (z >> 31);
            // A state of zero would stay zero for ever under the xorshift steps, so it is
            // replaced.
            if (_state == 0) _state = 0x9E3779B97F4A7C15UL;
        }

        public ulong GetSeed() => _seed;

        private ulong Next()
        {
            _state ^= _state >> 12;
            _state ^= _state << 25;
            _state ^= _state >> 27;
            // Only the output is multiplied; the stored state is not.
            return _state * 0x2545F4914F6CDD1DUL;
        }

        /// <summary>0 以上 range 未満の値（range が 0 なら 0）</summary>
        public ulong GetValue(ulong range)
        {
            if (range == 0) return 0;
            // Range 0 returns before Next, so it does not advance the sequence.
            return Next() % range;
        }
    }
}
