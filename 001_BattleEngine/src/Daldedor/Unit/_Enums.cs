namespace BattleEngine.Daldedor.Unit
{
    /// <summary> 継続フラグ </summary>
    public enum ContFlag : byte
    {
        ActionDone,			///< このターンは動作完了した
        CantChange,			///< 交代できない
        Tame,				///< ためる中
        SoraWoTobu,			///< 空を飛ぶ準備
        Diving,				///< 潜水中
        AnaWoHoru,			///< 穴を掘る準備
        ShadowDive,			///< シャドーダイブ中
        MaruKuNaru,			///< まるくなる
        TiisakuNaru,		///< ちいさくなる
        KiaiDame,			///< 気合為不能
        PowerTrick,			///< パワートリック
        MikuruNomi,			///< ミクルの実
        /// <summary>
        /// TurnFlag has a CantAction member of its own. The two enums count separately, so their
        /// numeric values differ and must not be mixed.
        /// </summary>
        CantAction,			///< 行動不能（アイテム使われた時の行動順を調整するために使用。毎ターン行動開始のタイミングでクリアされる）
        MoraiBi,			///< 貰い火
        BatonTouch,			///< バトンタッチ
        ItemLose,			///< なげつけるでポケモン以外のアイテムを失った
        ElecFieldGuard,		///< エレキフィールドガード（状態異常自然治癒しない）
        MistFieldGuard,		///< ミストフィールドガード（状態異常にならない）
        Onnen,				///< 怨念
        MitiDure,			///< 道連れ
        Juden,				///< じゅうでん
        Gaman,				///< がまん
        BodyPurge,			///< スケルトンボディ
        MoeTsukiru,			///< もえつきる
        HaisuiNoZin,		///< 背水の陣
		/// <summary>
		/// Max is the flag count (25 here). A flag inserted above it moves Max and Null and
		/// renumbers every later flag, so anything kept by numeric value must change with it.
		/// </summary>
		Max,

        /// <summary>
        /// Null shares Max's value, so an array sized by Max has no slot for Null; check for Null
        /// before indexing with a flag.
        /// </summary>
        Null = Max,
    }


    /// <summary> 重複効果抵抗カウンタ・特性効果重複カウンタ </summary>
    public enum Counter : byte
    {
        /// たくわえる効果連続成功カウンタ
        Takuwaeru,

        /// たくわえる効果連続失敗カウンタ（防御）
        TakuwaeruDef,

        /// たくわえる効果連続失敗カウンタ（特防）
        TakuwaeruSpDef,

        /// 守る使用回数カウンタ
        Mamoru,

        /// 自然落下カウンタ
        FreeFall,

        /// カウンタ数
        Max,

    }


    /// <summary>
    /// 強制デフォルトパワーアップ状態
    /// </summary>
    public enum DefaultPowerUpReason : byte
    {
        /// 無し
        None = 0,

        /// ぬし
        Nusi = 1,

        /// ウルトラビースト
        UltraBeast,

        /// ボス
        Boss,

        /// <summary>
        /// Count is one past the last reason: None 0, Nusi 1, UltraBeast 2, Boss 3, so Count is 4
        /// and sizes a table with one entry per reason, None included.
        /// </summary>
        Count,
    }


    /// <summary>
    /// Effort values for one unit. SrcSum is a ushort because six byte values can add past 255; six
    /// at 255 come to 1530.
    /// </summary>
    public struct DoryokuParam
    {
        public ushort	SrcSum;			// 努力値の合計値
        public byte		SrcHp;			// HPの努力値
        public byte		SrcPow;			// 攻撃の努力値
        public byte		SrcDef;			// 防御の努力値
        public byte		SrcAgi;			// 素早さの努力値
        public byte		SrcSpPow;		// 特攻の努力値
        public byte		SrcSpDef;		// 特防の努力値

        /// <summary>
        /// These two are state flags, not effort amounts, and take no part in SrcSum.
        /// </summary>
        public bool		HasPokerus;		// ポケルス保持状態
        public bool		IsModified;		// 努力値上昇済み（技・たべもの）
    }


    /// <summary> ExType変更理由 </summary>
    public enum ExTypeCause : byte
    {
        /// なし
        None,

        /// ハロウィン
        Halloween,

        /// もりののろい（アザーズ限定）
        MoriNoNoroi,
    };


		/// <summary>
		/// Null equals Max, as in ContFlag, so a table indexed by effect type has no entry for
		/// Null.
		/// </summary>
		public enum FieldEffectType : int
		{
			/// 天候
			Weather,

			/// トリックルーム（ダイパ世界で言う重力ではない）
			TrickRoom,

			/// 重力
			Gravity,

			/// 封印
			Imprison,

			/// ワンダールーム
			WonderRoom,

			/// マジックルーム
			MagicRoom,

			/// プラズマシャワー
			PlasmaShower,

			/// フェアリーロック
			FairyLock,

			/// グラスフィールド・ミストフィールド
			Ground,

			/// 科学変化ガス
			NeutralizingGas,

			Max,
			Null = Max,
		};


    /// <summary>
    /// Each call returns an int count. The size query comes first so the caller can provide a
    /// buffer large enough for Serialize.
    /// </summary>
    public interface IBattleSerializable
    {
        int Serialize(byte[] buffer);
        int Deserialize(byte[] data);
        int GetSerializedDataSize();
    }


		/// <summary>
		/// フィールド効果の状態を問い合わせるインターフェース
		/// </summary>
		public interface IFieldStatusQuery
		{
			/// <summary>
			/// Checks only whether the given field effect is active. Neutralizing gas has its own
			/// two queries below, so ability suppression is asked for separately.
			/// </summary>
			bool CheckEffect(FieldEffectType effectType);
		    
			bool IsNeutralizingGasEffective();
			/// <summary>
			/// Per ability, answers whether it still works while the gas is active. Call it only
			/// after IsNeutralizingGasEffective reports true.
			/// </summary>
			bool CheckAbilityEffectiveUnderNeutralizingGas(BattleEngine.Core.Types.TokuseiNo ability);
		};


		public interface IDaldedorSourceParameter : IUnitSourceParameter
		{
			BattleEngine.Core.Types.DevNo GetDevNo();
			BattleEngine.Core.Types.FormNo GetFormNo();
			/// <summary>
			/// Changes the source parameter's form in place, so GetFormNo returns the new form
			/// after this call.
			/// </summary>
			void ChangeForm(BattleEngine.Core.Types.FormNo formNo);

			#region 第２ブロック
			/// <summary>
			/// Returns the effort yield for one stat id as a byte, so each stat's yield fits in 0
			/// to 255.
			/// </summary>
			byte        GetGiveEffortPower(BattleEngine.Core.Types.StatId powerId);
			uint        GetFriendship();
			uint        GetMinExp(byte level);
			#endregion
		};


    /// <summary>
    /// 眠り判定モード
    /// </summary>
    public enum NemuriCheckMode : byte
    {
        /// <summary>
        /// Choose OnlySick when only the sleep status matters. IncludeZettaiNemuri also counts the
        /// always-asleep state.
        /// </summary>
        OnlySick,                    ///< 状態異常としての眠りだけ判定する
        IncludeZettaiNemuri,         ///< 絶対眠りも含めて判定する
    }

    /// <summary> 累積カウンタ </summary>
    public enum PermCounter : byte
    {
        /// 急所ヒット回数カウンタ（かわらずのいしアイテム判定に使用）
        Critical = 0,

        /// 死亡したかどうか（おんねん判定に使用）
        Dead,

        /// バトルが始まってから受けたダメージ合計値
        TotalDamageReceived,

        /// カウンタ数
        Count,
    }


    /// <summary> 累積フラグ </summary>
    public enum PermFlag : byte
    {
        AteKinomi = 0,	///< きのみを食べた
        LevelUp,				///< レベルが強制的に一度現在レベル以上に上がった
		KizunaHengeDone,///< きずなへんげしたかどうか

		Captured,				///< 捕獲されたか

        Max,
        Null = Max,
    };


    public struct SetupParam
    {
        public IUnitSourceParameter		UnitSourceParameter;		//!< ユニットの元パラメータ
        public byte						PokeID;						//!< ポケモンのID
        public PokeDesc					Desc;						//!< ポケモンの非戦闘記述用パラメータ
    }


    /// <summary> キャッシュをクリアする種類 </summary>
    [System.Flags]
    public enum SickWorkClearCode : byte
    {
        /// <summary>
        /// All is zero, not a bit. Under [Flags], HasFlag(All) is always true, so test for All by
        /// equality.
        /// </summary>
        All			= 0x00,	// 全種類クリアする = オール0
        /// <summary>
        /// The two bits can be combined. 0x03 skips sleep and also limits clearing to move-caused
        /// conditions.
        /// </summary>
        WithoutSleep	= 0x01,	// 眠り以外クリアする がビット１
        OnlyWazaSick	= 0x02,	// わざ由来の状態異常クリアする がビット２
    }


    /// <summary> ターン継続フラグ </summary>
    public enum TurnFlag : byte
    {
        ActionStart = 0,		///< このターンは動作を開始したか
        ActionDone,				///< このターンは動作完了した
        Damaged,				///< 行動中にダメージを受けた
        WazaProcDone,			///< 技処理完了済み
        Shrink,					///< ひるんだか
        KiaiReady,				///< きあいだめ
        KiaiShrink,				///< 気合だめ油断ひるみ
        Mamoru,					///< まもる
        ItemConsumed,			///< このターン中にアイテムを消費したか
        ItemCantUse,			///< アイテム使用不能中
        CombiWazaReady,			///< 合体技だめ状態
        TameHideOff,			///< だめ状態から抜けたら消滅するモンスターを消滅させる
        Moved,					///< 逃げたor交代した
        TurnCheckSickPassed,	///< ターンチェック時の状態異常判定を実施した

		HitRatioUp,					///< 必中かかった
        NagetsukeruUsing,			///< なげつける
        MamoruOnlyDamageWaza,		///< まもる・トーチカ（ダメージを受ける技で守る）
		ReserveItemSpend,			///< 私のアイテムをリザーブに利用した
        AppearedByPokeChange,   ///< ポケモンチェンジで登場した
        CantAction,			///< 行動不能（アイテム使われた時の行動順を調整するために使用。毎ターン行動開始のタイミングでクリアされる）
		TrappShellReady,		///< トラップシェル準備中
		RankUp,                 ///< ターン中に能力ランクが上昇した
		RankDown,               ///< ターン中に能力ランクが下降した
		Max,



    }


		/// <summary>
		/// パラメータを参照する際のID
		/// </summary>
		public enum ValueID : byte
		{
			/// <summary>
			/// Null is zero, so a default or zeroed ValueID reads as Null and not as AttackRank.
			/// </summary>
			Null = 0,

			/// ランク系
			AttackRank,
			DefenceRank,
			SpAttackRank,
			SpDefenceRank,
			AgilityRank,
			HitRatio,
			AvoidRatio,
			Attack,
			Defence,
			SpAttack,
			SpDefence,
			Agility,
			Hp,
			MaxHp,
			Level,
			// Names the callers use for the ids above.
			RankAtk = AttackRank,
			Atk = Attack,
			Def = Defence,
			SpAtk = SpAttack,
			SpDef = SpDefence,
			Agi = Agility,
		};


		public static class ValueIDConstants
		{
			/// <summary>
			/// The rank block runs from AttackRank (1) to AvoidRatio (7). Attack through Level lie
			/// outside it, so a range check by these bounds tells rank ids from raw stat ids.
			/// </summary>
			public const ValueID RankValueStart = ValueID.AttackRank;
			public const ValueID RankValueEnd   = ValueID.AvoidRatio;
			/// <summary>
			/// Equals AvoidRatio minus AttackRank plus one: 7 minus 1 plus 1 is 7 rank entries. It
			/// must change if a rank id is added or moved.
			/// </summary>
			public const int RankValueRange = 7;
		}


    public struct VariableParam
    {
        /// <summary>
        /// Signed, so stat stages can go below zero. Each field matches one rank id in ValueID, in
        /// the same order.
        /// </summary>
        public sbyte Attack;
        public sbyte Defence;
        public sbyte SpAttack;
        public sbyte SpDefence;
        public sbyte Agility;
        public sbyte Hit;
        public sbyte Avoid;
    }


    public struct WazaCore
    {
        public BattleEngine.Core.Types.WazaNo		Number;			//!< 技ナンバー
        /// <summary>
        /// Pp counts down during battle. PpMax is the ceiling it is refilled to.
        /// </summary>
        public byte		Pp;				//!< 残りＰＰ
        public byte		PpMax;			//!< 現在の技の最大ＰＰ値（ＰＰがＧＥＴされる場合はこっち）
        public byte		PpCnt;			//!< ＰＰアップを考慮して実際に減らせる最大値（ＰＰアップつかったらここが＋される）
        public byte		UsedFlag;       //!< バトルで使った技のフラグ
        /// <summary>
        /// Combined with UsedFlag by mask and OR, as its comment says, so both bytes must use the
        /// same bit layout.
        /// </summary>
        public byte     UsedFlagFix;    //!< フィールドでも使われてるか（ＵｓｅｄＦｌａｇにマスクしてｏｒして使う）
        public byte     UsedCount;      //!< バトル中に使った回数（使うたびに＋１）
        public byte     KillCount;      //!< 倒した数（ものまねの練習用）
    }


    public struct WazaSet
    {
        /// <summary>
        /// Two copies of the slot. IsLinked tells whether they are treated as linked.
        /// </summary>
        public WazaCore  Truth;
        public WazaCore  Surface;
        public bool     IsLinked;   //!< リンク状態か
    }
}
