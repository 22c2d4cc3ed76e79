/*
 * Holds whether one effect is active at one position, along with its packed parameter, and
 * serializes them as a bool followed by a 32-bit raw value.
 */
namespace BattleEngine.Field
{
    /// <summary>
    /// 1位置の1効果（ねがいごと・みらいよち等）の状態とパラメータ。
    /// </summary>
    public class PosEffectStatus
    {
        private bool _enable;
        private PosEffectParam _param;

        public void SetEffect(PosEffectParam param)
        {
            _enable = true;
            _param = param;
        }

        public void RemoveEffect()
        {
            _enable = false;
            // The parameter is reset as well, so a removed effect reads back as default.
            _param = default;
        }

        /// <summary>
        /// Changes the parameter without turning the effect on.
        /// </summary>
        public void SetEffectParam(PosEffectParam param) => _param = param;
        public PosEffectParam GetEffectParam() => _param;
        public bool IsEffective() => _enable;

        public void CopyFrom(PosEffectStatus src)
        {
            _enable = src._enable;
            _param = src._param;
        }

        internal void Write(System.IO.BinaryWriter w)
        {
            w.Write(_enable);
            w.Write(_param.RawParam);
        }

        internal void Read(System.IO.BinaryReader r)
        {
            _enable = r.ReadBoolean();
            _param = PosEffectParam.CreateRaw(r.ReadUInt32());
        }

        /// <summary>
        /// 1 byte for the bool plus 4 for RawParam.
        /// </summary>
        internal const int SerializedSize = 5;
    }
}
