/*
 * Shared null sentinels and server command queue sizes; StringIdNull is 0xffff while the other
 * null IDs are 0.
 */
namespace BattleEngine.Core.Types
{
    public static class CommonTypeConstants
    {
        public const int TrainerIdNull = 0;

        public const int StringIdNull = 0xffff;

        public const int WazaSerialNull = 0;

        public const int ServerCmdQueueSize = 10000;
        public const int ServerCmdArgMax = 16;
    }
}
