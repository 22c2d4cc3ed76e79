namespace BattleEngine.Section;

/// <summary>
/// ダメージ計算用パラメータ
/// </summary>
public struct BaseDamageParams
{
    /// 攻撃力
    public ushort AttackPower;

    /// 防御力
    public ushort DefensePower;

    /// 攻撃側レベル
    public byte AttackerLevel;

    /// 技の威力
    public ushort WazaPower;
}


	/// <summary>
	/// バトルエフェクト関連番号
	/// </summary>
	public static class BattleEffectNo
	{
		/// ねむり
		public const ushort Nemuri = 42;

		/// どく
		public const ushort Doku = 43;

		/// やけど
		public const ushort Yakedo = 44;

		/// こおり
		public const ushort Koori = 45;

		/// まひ
		public const ushort Mahi = 46;
    
		/// こんらん
		public const ushort Konran = 47;

		/// メロメロ
		public const ushort Meromero = 48;

		/// HP回復（回復のみ）
		public const ushort HpRecover = 51;

		/// ポケモン戦い終了のときに戻るの方
		public const ushort DaldedorModosu = 60;

		/// ポケモン戦い終了のときに繰り出すの方
		public const ushort DaldedorKuridasu = 61;

		/// 守る
		public const ushort Guard = 118;

		/// ふんじん
		public const ushort Funjin = 49;

		/// 天候（砂嵐orあられ）
		public const ushort WeatherDamage = 124;

		/// のろい
		public const ushort Noroi = 179;

		/// あくむ
		public const ushort Akumu = 180;

		/// やどりぎ
		public const ushort Yadorigi = 181;

		/// しめつける
		public const ushort Simetukeru = 182;

		/// まきつく
		public const ushort Makituku = 183;

		/// ほのおのうず（炎の渦）
		public const ushort Honoonouzu = 184;

		/// マグマストーム
		public const ushort Magumasutoomu = 185;

		/// からではさむ
		public const ushort Karadehasamu = 186;

		/// うずしお
		public const ushort Uzusio = 187;

		/// すなじごく
		public const ushort Sunazigoku = 188;

		/// まとわりつく
		public const ushort Matowarituku = 190;

		/// トラバサミ
		public const ushort Torabasami = 248;
		/// スナップトラップ
		public const ushort Sandapuri = 265;

		/// じらす
		public const ushort WazaEffDelayStart = 65534;

		/// ためる解除
		public const ushort WazaEffTameRelease = 65533;

		/// ズームイン継続開始
		public const ushort ZoomInReset = 269;
	}


	/// <summary>
	/// バトルメッセージID
	/// </summary>
	public static class BattleMessageId
	{
		/* 0 */ public const ushort Dead = 0; ///< [a1] は戦闘不能になった

		/* 72 */ public const ushort NoEffect = 72; ///< [a1] には効果がないようだ…

		/* 76 */ public const ushort ChangeForm = 76; ///< [a1] はすがたが かわった

		/* 79 */ public const ushort DokuGet = 79; ///< [a1] は ［どく］ になった
		/* 80 */ public const ushort MoudokuGet = 80; ///< [a1] は もうどく状態になった

		/* 86 */ public const ushort YakedoGet = 86; ///< [a1] は やけど状態になった

		/* 92 */ public const ushort MahiGet = 92; ///< [a1] は まひ状態になった

		/* 97 */ public const ushort KoriGet = 97; ///< [a1] は こおり状態になった

		/* 103 */ public const ushort NemuriGet = 103; ///< [a1] は ねむりはじめた！

		/* 108 */ public const ushort AkumuGet = 108; ///< [a1] は あくむにうなされている

		/* 110 */ public const ushort MeromeroGet = 110; ///< [a1] は メロメロ状態になった

		/* 116 */ public const ushort KonranGet = 116; ///< [a1] は こんらん状態になった

		/* 124 */ public const ushort Miyaburu = 124;

		/* 189 */ public const ushort Chouhatu = 189; ///< [a1] は ちょうはつしている
		/* 192 */ public const ushort Ichamon = 192; ///< [a1] は いちゃもんをつけている

		/* 197 */ public const ushort Kanasibari = 197; ///< [a1] は かなしばりなど
		/* 202 */ public const ushort Yadorigi = 202; ///< [a1] は やどりぎのタネを 植えつけた
		/* 218 */ public const ushort Akubi = 218; ///< [a1] は ねむたそうにしている
		/* 238 */ public const ushort Sasiosae = 238; ///< [a1] は さしおさえられている
		/* 241 */ public const ushort NeWoHaru = 241; ///< [a1] は ねをはった

		/* 283 */ public const ushort KaifukuFuji = 283; ///< [a1] は かいふくふうじをつかった

		/* 285 */ public const ushort KaifukuFujiExe = 285; ///< かいふくふうじ
		/* 287 */ public const ushort HPFull = 287; ///< [a1] は けんこうそのものだ

		/* 293 */ public const ushort UseItem_RecoverHP = 293; ///< [a1] は [a2] で たいりょく かいふくした
		/* 1000 */ public const ushort ItemLost = 1000; ///< [a1] は アイテム を うしなった

		/* 83 */ public const ushort DokuCure = 83; ///< [a1] は どくおち
		/* 89 */ public const ushort YakedoCure = 89; ///< [a1] は やけどごち

		/* 94 */ public const ushort MahiCure = 94; ///< [a1] は まひごち

		/* 99 */ public const ushort KoriMelt = 99; ///< [a1] は こおり がとけた

		/* 105 */ public const ushort NemuriWake = 105; ///< [a1] はめをさました
		/* 114 */ public const ushort MeromeroCure = 114; ///< [a1] は メロメロ状態が解けた
		/* 118 */ public const ushort KonranCure = 118; ///< [a1] はこんらんごち

		/* 126 */ public const ushort BindCure = 126; ///< [a1] の 束縛から抜けた
		/* 125 */ public const ushort BindDamage = 125; ///< [a1] は [技名] でダメージを受けた"
    
		/* 187 */ public const ushort EncoreCure = 187; ///< アンコール
		/* 191 */ public const ushort ChouhatuCure = 191; ///< ちょうはつ
		/* 194 */ public const ushort IchamonCure = 194; ///< いちゃもん
		/* 199 */ public const ushort KanasibariCure = 199; ///< かなしばり

		/* 204 */ public const ushort YadorigiTurn = 204; ///< [a1] は やどりぎのタネから体力を吸い取った
		/* 216 */ public const ushort DenjiFuyuCure = 216; ///< [a1] は電磁浮遊が解けた

		/* 239 */ public const ushort SasiosaeCure = 239; ///< [a1] のさしおさえが解けた
		/* 242 */ public const ushort NeWoHaruRecover = 242; ///< [a1] は ねをはって 体力を吸いとっている
		/* 244 */ public const ushort AquaRingRecover = 244; ///< [a1] は あくあリングで 体力を回復した

		/* 284 */ public const ushort KaifukuFujiCure = 284; ///< [a1]のかいふくふうじが解けた

		/* 362 */ public const ushort TelekinesisEnd = 362; ///< テレキネシス


		/* 296 */ public const ushort UseItem_CureDoku = 296; ///< [a1]は [a2]で 状態異常が治った
		/* 297 */ public const ushort UseItem_CureMahi = 297;

		/* 298 */ public const ushort UseItem_CureNemuri = 298; ///< [a1] は [a2]で 目をさました
		/* 299 */ public const ushort UseItem_CureKoori = 299;
		/* 300 */ public const ushort UseItem_CureYakedo = 300;
		/* 301 */ public const ushort UseItem_CureKonran = 301;

		/* 302 */ public const ushort UseItem_CureMero = 302; ///< [a1] は [a2]で メロメロから解放された

		/* 734 */ public const ushort FR_CureNemuri = 734;
		/* 735 */ public const ushort FR_CureDoku = 735;
		/* 736 */ public const ushort FR_CureYakedo = 736;
		/* 737 */ public const ushort FR_CureMahi = 737;
		/* 738 */ public const ushort FR_CureKoori = 738;

		/* 82 */ public const ushort DokuDamage = 82; ///< [a1] は [a2] のダメージを受けた

		/* 88 */ public const ushort YakedoDamage = 88; ///< [a1] は [a2] のダメージを受けた

		/* 109 */ public const ushort AkumuDamage = 109; ///< [a1] はあくむでダメージを受けた

		/* 127 */ public const ushort NoroiDamage = 127; ///< [a1] はのろわれている

		/* 68 */ public const ushort WeatherDmgSand = 68; ///< [a1] はすなあらしで ダメージを受けた

		/* 131 */ public const ushort HorobiCountDown = 131; ///< [a1] はあと［技名］カウント で


		/* 243 */ public const ushort NeWoHaruStick = 243; ///< [a1] は ねから体力を吸い取られた

		// 天候
		/* 775 */ public const ushort RainStormFailWeather = 775; ///< [a1] に 効かないようだ…
		/* 776 */ public const ushort DayFailWeather = 776; ///< [a1] は うまくきまらなかった
		/* 778 */ public const ushort TurbulenceFailWeather = 778; ///< [a1] は うまくきまらなかった

		/* 1 */ public const ushort Relive = 1; ///< [a1] はよみがえった


		#region 状態ランク・日本語
		/* 2 */ public const ushort AffGood_1 = 2; ///< こうかは ばつぐんだ
		/* 3 */ public const ushort AffGood_2 = 3; ///< こうかは ばつぐんだ
		/* 4 */ public const ushort AffGood_3 = 4; ///< こうかは ばつぐんだ
		/* 5 */ public const ushort AffGood_4 = 5; ///< こうかは ばつぐんだ

		/* 6 */ public const ushort AffBad_1 = 6; ///< こうかは いまひとつのようだ
		/* 7 */ public const ushort AffBad_2 = 7; ///< こうかは いまひとつのようだ
		/* 8 */ public const ushort AffBad_3 = 8; ///< こうかは いまひとつのようだ
		/* 9 */ public const ushort AffBad_4 = 9; ///< こうかは いまひとつのようだ
		#endregion


		#region 能力ランク変化メッセージ

		/* 10 */ public const ushort WazaFailPoke = 10;	///< [a1]は技を出せなかった

		/* 11 */ public const ushort RankupAtk                  = 11; ///< ［a1の］
		/* 12 */ public const ushort RankupDef                  = 12; ///< ［a1の］
		/* 13 */ public const ushort RankupSpAtk                = 13; ///< ［a1の］
		/* 14 */ public const ushort RankupSpDef                = 14; ///< ［a1の］
		/* 15 */ public const ushort RankupAgi                  = 15; ///< ［a1の］
		/* 16 */ public const ushort RankupHit                  = 16; ///< ［a1の］
		/* 17 */ public const ushort RankupAvoid                = 17; ///< ［a1の］

		/* 18 */ public const ushort RankupLv2Atk               = 18; ///< ［a1の］
		/* 19 */ public const ushort RankupLv2Def               = 19; ///< ［a1の］
		/* 20 */ public const ushort RankupLv2SpAtk             = 20; ///< ［a1の］
		/* 21 */ public const ushort RankupLv2SpDef             = 21; ///< ［a1の］
		/* 22 */ public const ushort RankupLv2Agi               = 22; ///< ［a1の］
		/* 23 */ public const ushort RankupLv2Hit               = 23; ///< ［a1の］
		/* 24 */ public const ushort RankupLv2Avoid             = 24; ///< ［a1の］

		/* 25 */ public const ushort RankupLv3Atk               = 25; ///< ［a1の］
		/* 26 */ public const ushort RankupLv3Def               = 26; ///< ［a1の］
		/* 27 */ public const ushort RankupLv3SpAtk             = 27; ///< ［a1の］
		/* 28 */ public const ushort RankupLv3SpDef             = 28; ///< ［a1の］
		/* 29 */ public const ushort RankupLv3Agi               = 29; ///< ［a1の］
		/* 30 */ public const ushort RankupLv3Hit               = 30; ///< ［a1の］
		/* 31 */ public const ushort RankupLv3Avoid             = 31; ///< ［a1の］

		/* 32 */ public const ushort RankdownAtk                = 32; ///< ［a1の］
		/* 33 */ public const ushort RankdownDef                = 33; ///< ［a1の］
		/* 34 */ public const ushort RankdownSpAtk              = 34; ///< ［a1の］
		/* 35 */ public const ushort RankdownSpDef              = 35; ///< ［a1の］
		/* 36 */ public const ushort RankdownAgi                = 36; ///< ［a1の］
		/* 37 */ public const ushort RankdownHit                = 37; ///< ［a1の］
		/* 38 */ public const ushort RankdownAvoid              = 38; ///< ［a1の］

		/* 39 */ public const ushort RankdownLv2Atk             = 39; ///< ［a1の］
		/* 40 */ public const ushort RankdownLv2Def             = 40; ///< ［a1の］
		/* 41 */ public const ushort RankdownLv2SpAtk           = 41; ///< ［a1の］
		/* 42 */ public const ushort RankdownLv2SpDef           = 42; ///< ［a1の］
		/* 43 */ public const ushort RankdownLv2Agi             = 43; ///< ［a1の］
		/* 44 */ public const ushort RankdownLv2Hit             = 44; ///< ［a1の］
		/* 45 */ public const ushort RankdownLv2Avoid           = 45; ///< ［a1の］

		/* 46 */ public const ushort RankdownLv3Atk             = 46; ///< ［a1の］
		/* 47 */ public const ushort RankdownLv3Def             = 47; ///< ［a1の］
		/* 48 */ public const ushort RankdownLv3SpAtk           = 48; ///< ［a1の］
		/* 49 */ public const ushort RankdownLv3SpDef           = 49; ///< ［a1の］
		/* 50 */ public const ushort RankdownLv3Agi             = 50; ///< ［a1の］
		/* 51 */ public const ushort RankdownLv3Hit             = 51; ///< ［a1の］
		/* 52 */ public const ushort RankdownLv3Avoid           = 52; ///< ［a1の］

		/* 53 */ public const ushort RankupMaxAtk               = 53; ///< ［a1の］
		/* 54 */ public const ushort RankupMaxDef               = 54; ///< ［a1の］
		/* 55 */ public const ushort RankupMaxSpAtk             = 55; ///< ［a1の］
		/* 56 */ public const ushort RankupMaxSpDef             = 56; ///< ［a1の］
		/* 57 */ public const ushort RankupMaxAgi               = 57; ///< ［a1の］
		/* 58 */ public const ushort RankupMaxHit               = 58; ///< ［a1の］
		/* 59 */ public const ushort RankupMaxAvoid             = 59; ///< ［a1の］

		/* 60 */ public const ushort RankdownMinAtk             = 60; ///< ［a1の］
		/* 61 */ public const ushort RankdownMinDef             = 61; ///< ［a1の］
		/* 62 */ public const ushort RankdownMinSpAtk           = 62; ///< ［a1の］
		/* 63 */ public const ushort RankdownMinSpDef           = 63; ///< ［a1の］
		/* 64 */ public const ushort RankdownMinAgi             = 64; ///< ［a1の］
		/* 65 */ public const ushort RankdownMinHit             = 65; ///< ［a1の］
		/* 66 */ public const ushort RankdownMinAvoid           = 66; ///< ［a1の］

		/* 67 */ public const ushort RankReset                  = 67; ///< ［a1の状態が戻った
		/* 169 */ public const ushort SkillSwap = 169; ///< ［a1の特性が入れ替わった
		/* 288 */ public const ushort ChangePokeType = 288; ///< ［a1のタイプが］
		/* 289 */ public const ushort ExPokeType = 289; ///< ［a1のタイプが］
		/* 290 */ public const ushort Drain = 290; ///< 体力を吸い取った
		/* 174 */ public const ushort Mamoru = 174;
		/* 159 */ public const ushort IllusionBreak = 159;
		#endregion

		#region

		/* 73 */ public const ushort WazaAvoid = 73; ///< けど｜ [a1] に攻撃が当たらない!

		/* 74 */ public const ushort NotEffectIchigeki = 74; ///< [a1] には命中しない!

		/* 567 */ public const ushort WazaFail = 567; ///< [a1] は 技を出すのに失敗した!

		/* 84 */ public const ushort DokuAlready = 84; ///< [a1] は 既に どく状態である
		/* 85 */ public const ushort DokuNoEffect = 85;

		/* 90 */ public const ushort YakedoAlready = 90; ///< [a1] は 既に やけど状態である
		/* 91 */ public const ushort YakedoNoEffect = 91;

		/* 93 */ public const ushort MahiAct = 93; ///< [a1] は 身体が まひして 動けない！

		/* 95 */ public const ushort MahiAlready = 95; ///< [a1] は 既に まひ状態である
		/* 96 */ public const ushort MahiNoEffect = 96;
    
		/* 98 */ public const ushort KoriAct = 98; ///< [a1] は 凍っている！動けない

		/* 100 */ public const ushort KoriAlready = 100; ///< [a1] は 既に こおり状態である
		/* 101 */ public const ushort KoriNoEffect = 101;

		/* 104 */ public const ushort NemuriAct = 104; ///< [a1] は 眠っている！動けない

		/* 106 */ public const ushort NemuriAlready = 106; ///< [a1] は 既に ねむり状態である
		/* 107 */ public const ushort NemuriNoEffect = 107;

		/* 347 */ public const ushort JyuryokuWazaFail = 347; ///< [a1] の技は 出せなかった！

		/* 112 */ public const ushort MeromeroAct = 112; ///< [a1] は メロメロで 動けない！

		/* 113 */ public const ushort MeromeroExe = 113; ///< [a1] は [a2] に メロメロ だ！

		/* 117 */ public const ushort KonranAct = 117; ///< [a1] は 混乱している

		/* 119 */ public const ushort KonranAlready = 119; ///< [a1] は もう十分 混乱している
		/* 120 */ public const ushort KonranNoEffect = 120;

		/* 121 */ public const ushort KonranAbare = 121; ///< [a1] は 暴れだした

		/* 122 */ public const ushort ShrinkExe = 122; ///< [a1] は ひるんで 技を出せなかった！

		/* 123 */ public const ushort KiaiShrink = 123; ///< [a1] は 気合がたりなくて 技が出せない！

		/* 693 */ public const ushort Sabotage1 = 693;
		/* 698 */ public const ushort SabotageGoSleep = 698; ///< [a1] は ねむりはじめた！
    /* 699 */ public const ushort SabotageSleeping = 699; ///< [a1] はねむっている！妨害失敗
    

		/* 148 */ public const ushort Namake = 148; ///< [a1] はなまけている

		/* 150 */ public const ushort Fumin = 150; ///< [a1] は不眠だから効かない

		/* 337 */ public const ushort Koraeru_Exe = 337; ///< [a1] は踏ん張った

		/* 190 */ public const ushort ChouhatuWarn = 190; ///< [a1] は ちょうはつしている
		/* 193 */ public const ushort IchamonWarn = 193; ///< [a1] は いちゃもんをつけている
		/* 196 */ public const ushort FuuinWarn = 196; ///< [a1] は ふういんしている
		/* 198 */ public const ushort KanasibariWarn = 198; ///< [a1] は かなしばりをしている

		/* 272 */ public const ushort CantAction = 272; ///< [a1] は迎撃態勢に入れない!
		/* 286 */ public const ushort KaifukuFujiWarn = 286; ///< いやしのねがいはかいふくふうじの
		/* 336 */ public const ushort KiaiDame = 336; ///< [a1] は きあいだめ中で迎撃できない!
		/* 779 */ public const ushort IjigenRushFailFoopa = 779; ///< [a1]は そこにあらわれた！[a1]は 神出鬼没になった！
		/* 780 */ public const ushort IjigenRushFailAnother = 780; ///< ! 異次元の狩人に見つからない！
    

		/* 346 */ public const ushort JyuryokuFall = 346; ///< [a1]は じゅうりょくによって
    

		/* 574 */ public const ushort AffGood = 574; ///< こうかは ばつぐんだ

		/* 575 */ public const ushort AffBad = 575; ///< こうかは いまひとつのようだ

		/* 576 */ public const ushort KonranExe = 576; ///< [a1] は こんらんがなおった

		/* 578 */ public const ushort PP_Short = 578; ///< [a1] の残りPPが不足している

		/* 573 */ public const ushort HitPluralTimes = 573;

		/* 754 */ public const ushort SkyBattleFail = 754; ///< [a1] には効果がないようだ…

		/* 725 */ public const ushort FR_Avoid = 725;
		/* 744 */ public const ushort FR_AffGood = 744;
		/* 747 */ public const ushort FR_Sleep = 747;
		/* 746 */ public const ushort FrItemRecover = 746;

		/* 615 */ public const ushort TrickRoomOff = 615; ///< 「トリックルーム」が無くなった
		/* 617 */ public const ushort JyuryokuOff = 617; ///< 「じゅうりょく」が無くなった
		/* 682 */ public const ushort WonderRoomEnd = 682; ///< 不思議な空間が元に戻った
		/* 684 */ public const ushort MagicRoomEnd = 684; ///< 不思議なルームが元に戻った
		/* 625 */ public const ushort ReflectorOff = 625; ///< リフレクターはなくなった
		/* 629 */ public const ushort HikariNoKabeOff = 629;
		/* 633 */ public const ushort AuroraVeilOff = 633;
		/* 637 */ public const ushort SinpiNoMamoriOff = 637; ///< しんぴのまもりがフィールドから消えた
		/* 641 */ public const ushort SiroiKiriOff = 641;
		/* 639 */ public const ushort SiroiKiri = 639;
		/* 645 */ public const ushort OikazeOff = 645; ///< おいかぜの効果がなくなった
		/* 649 */ public const ushort OmajinaiOff = 649; ///< おまじないがフィールドから消えた
		/* 653 */ public const ushort MakibisiOff = 653; ///< まきびしがフィールドから消えた
		/* 657 */ public const ushort DokubisiOff = 657; ///< 毒びしがフィールドから消えた
		/* 661 */ public const ushort StealthRockOff = 661; ///< とがったいしがフィールドから消えた
		/* 890 */ public const ushort KagakuHenkaGasEnd = 890; ///< 科学変化ガスが消えた

		/* 715 */ public const ushort NebaNebaNetOff = 715; ///< ねばねばネットがフィールドから消えた

		/* 704 */ public const ushort GrassGroundStart = 704;
		/* 705 */ public const ushort GrassGroundEnd = 705; ///< グラスフィールド はきえた！
		/* 706 */ public const ushort MistGroundStart = 706;
		/* 707 */ public const ushort MistGroundEnd = 707; ///< ミストフィールド はきえた！
		/* 708 */ public const ushort ElecFieldStart = 708;
		/* 709 */ public const ushort ElecFieldEnd = 709; ///< エレキフィールド はきえた！
		/* 828 */ public const ushort PhychoFieldStart = 828;
		/* 829 */ public const ushort PhychoFieldEnd = 829; ///< サイコフィールド はきえた！
		/* 669 */ public const ushort RainbowOff = 669; ///< にじのけっかいがフィールドから消えた
		/* 673 */ public const ushort BurningOff = 673; ///< もえつきた……
		/* 677 */ public const ushort MoorOff = 677; ///< おいこみが消えた
		/* 773 */ public const ushort RainStormFail = 773; ///< かぜがつよすぎて 技が失敗した
		/* 774 */ public const ushort DayFail = 774; ///< 日差しがまぶしくて技が失敗した
		#endregion


		/// <summary>
		/// From here on the prefix number is not written, so each member's value is only on its
		/// right-hand side.
		/// </summary>
		public const ushort FR_Pinch = 726; ///< ［a1］は［a2］したので [a1]が はらぺこモードに変わった！
		public const ushort FR_Korae = 726;
		public const ushort KoriMeltWaza = 577; ///< [a1] の こおり状態が解けた


		public const ushort HPRecover = 290; ///< ［a1］の体力が回復した


		// みがわり
		public const ushort MigawariAlready = 134; ///< 身代わり作成済み
		/// <summary>
		/// The substitute messages take the consecutive ids 134 to 137, in the order already made,
		/// created, failed, deleted.
		/// </summary>
		public const ushort MigawariCreate = 135; ///< 身代わり作成
		public const ushort MigawariFailed = 136; ///< 身代わり失敗
		public const ushort MigawariDelete = 137; ///< 身代わり削除
		public const ushort HpRecover = 130; ///< [a1]は[a2]で...
		/// <summary>
		/// PpRecover (131) restores one move and PpAllRecover (132) restores all. They are
		/// neighbouring ids.
		/// </summary>
		public const ushort PpRecover = 131; ///< [a1]はピーピーエイダーで..
		public const ushort PpAllRecover = 132; ///< [a1]はピーピーリカバーで..
		public const ushort ItemNoEffPos = 701; ///< あいてのポケモンには、こうかがないみたいだ。
		public const ushort UseItemSelf = 517;
		public const ushort UseItemNoEffect = 563;

		/// <summary>
		/// The battle-start field messages are 981 to 984 and are separate from the Start ids (704,
		/// 706, 708, 828). Pick by whether the field is already set when the battle opens.
		/// </summary>
		public const ushort MistGroundBtlIn = 982; ///< ミストフールドメッセージの戦闘開始時の方
		public const ushort GrassGroundBtlIn = 981; ///< グラスフールドメッセージの戦闘開始時の方
		public const ushort ElecFieldBtlIn = 983; ///< エレキフィールドメッセージの戦闘開始時の方
		public const ushort PhychoFieldBtlIn = 984; ///< サイコフィールドメッセージの戦闘開始時の方

		public const ushort TameRelease = 0; ///< ちから ためていた力が解除


		#region フリーフォール関係
		/// <summary>
		/// FreeFall and FreeFallEnd are neighbours (355, 356). FreeFallFail (387) is used when
		/// weather stops the move.
		/// </summary>
		public const ushort FreeFall = 355; ///< ［a1］は地面めがけて落下した
		public const ushort FreeFallEnd = 356; ///< ［a1］

		public const ushort FreeFallFail = 387; ///< ［a1］はてんこうせいで 技に失敗した
		#endregion


		public const ushort PushOutChange = 226;


		public const ushort ReactionDmg = 577;

		public const ushort IchigekiHit = 593; ///< けど当たる

		/// <summary>
		/// EscapeFailed names the unit ([a1]) and EscapeFail does not. Choose by whether a unit
		/// name is supplied.
		/// </summary>
		public const ushort EscapeFailed = 281; ///< [a1] は 逃げられない
		public const ushort EscapeSuccess = 568; ///< [a1] は 逃げ切った

		public const ushort EscapeFail = 569; ///< 逃げられなかった！

		/// <summary>
		/// EscapeWild is for a wild unit fleeing and Retired is for a unit withdrawing. They are
		/// different ids.
		/// </summary>
		public const ushort EscapeWild = 571; ///< [a1] は 逃げ去った
		public const ushort Retired = 703; ///< [a1] は引き上げた


		#region


		/// <summary>
		/// Item rank-up ids run in stat order Atk, Def, SpAtk, SpDef, Agi, Hit, Avoid, from 303.
		/// The stat index is added to the base, so Hit is 303 + 5 = 308.
		/// </summary>
		public const ushort UseItemRankupAtk = 303; ///< [a1]の[a2]が上がった
		public const ushort UseItemRankupDef = 304;
		public const ushort UseItemRankupSpAtk = 305;
		public const ushort UseItemRankupSpDef = 306;
		public const ushort UseItemRankupAgi = 307;
		public const ushort UseItemRankupHit = 308;
		public const ushort UseItemRankupAvoid = 309;

		/// <summary>
		/// Each stronger tier sits 7 above the last: 303, 310, 317. Base plus 7 times the tier plus
		/// the stat index gives, for example, Ex2Hit as 303 + 14 + 5 = 322.
		/// </summary>
		public const ushort UseItemRankupExAtk = 310; ///< [a1]の[a2]がぐーんと上がった
		public const ushort UseItemRankupExDef = 311;
		public const ushort UseItemRankupExSpAtk = 312;
		public const ushort UseItemRankupExSpDef = 313;
		public const ushort UseItemRankupExAgi = 314;
		public const ushort UseItemRankupExHit = 315;
		public const ushort UseItemRankupExAvoid = 316;

		/// <summary>
		/// This third tier ends the block at 323. A new stat would break the 7-wide stride for
		/// every tier.
		/// </summary>
		public const ushort UseItemRankupEx2Atk = 317; ///< [a1]の[a2]がぐぐーんと上がった
		public const ushort UseItemRankupEx2Def = 318;
		public const ushort UseItemRankupEx2SpAtk = 319;
		public const ushort UseItemRankupEx2SpDef = 320;
		public const ushort UseItemRankupEx2Agi = 321;
		public const ushort UseItemRankupEx2Hit = 322;
		public const ushort UseItemRankupEx2Avoid = 323;

		public const ushort TrapShellFailed = 443; ///< トラップシェルに失敗した

		public const ushort ZigokudukiWarn = 437; ///< [a1] は じごくづきのカウントダウンをはじめた
    

		public const ushort FunjinBakuhatsu = 434;
    
    public const ushort CombiWazaReady = 700;
		#endregion
	}


	/// <summary>
	/// こうかんど効果テーブル
	/// </summary>
	public static class FriendshipEffectConstants
	{
		/// ♥
		public const byte Heart = 0;
		/// ♪（向き）
		public const byte Furimuki = 2;
	}


	/// <summary>
	/// 体力ゲージの色
	/// </summary>
	public enum GaugeColor : byte
	{
		/// <summary>
		/// None is zero, so a default GaugeColor shows no color. Red to Green then follows a rising
		/// HP level.
		/// </summary>
		None = 0,
		Red,
		Yellow,
		Green
	};


	/// <summary>
	/// Full is 255, Half 254 and Quarter 253, the top values a byte can hold.
	/// </summary>
	public enum HpRecoverType : byte
	{
		Quarter = 0xFD,
		Half	= 0xFE,
		Full	= 0xFF,
	};


	/// <summary>
	/// Battle math services that MainModule reaches through GetBattleCalc.
	/// </summary>
	public interface IBattleCalc
	{
		/// 状態デフォルトのSickCont作成
		BattleEngine.Daldedor.Status.SickCont MakeDefaultPokeSickCont(BattleEngine.Core.Types.PokeSick sick, BattleEngine.Daldedor.Unit.BattleUnit attacker);

		/// ダメージ計算に使用する乱数の初期化
		void ResetSys(ulong randSeed);
	}
	
	
	/// <summary>
	/// MainModuleから取得するインターフェース
	/// </summary>
	public interface IMainModuleQuery
	{
		byte GetPlayerClientID();
		/// <summary>
		/// Friendship is read through the current BattleEnv as well as the unit, so the env must be
		/// passed in.
		/// </summary>
		byte GetPokeFriendship(BattleEngine.BattleEnv.BattleEnv battleEnv, BattleEngine.Daldedor.Unit.BattleUnit unit);
		bool IsSkyBattle();
		/// <summary>
		/// Returns the base-damage routine instead of a value. The caller fills in attack, defense,
		/// level and power, then gets a uint result.
		/// </summary>
		System.Func<BaseDamageParams, uint> GetCalcBaseDamageFunc();
		uint GetRand(uint range);
		void RegisterZukanSeeFlag(BattleEngine.Daldedor.Unit.BattleUnit inPoke);
		void ReflectNatsukiDead(BattleEngine.Daldedor.Unit.BattleUnit poke, bool isLargeLevelDifference);
		bool IsPokeItemConsumeBattle();
		void IncrementStealItemRecord();
		BattleEngine.Core.Types.BattleWeather GetDefaultWeather();
		BattleEngine.Core.Types.EscapeMode GetEscapeMode();
		void NotifyPokeMemory_AllDead(BattleEngine.BattleEnv.BattleEnv battleEnv, byte causePokeID);
		void IncrementRecordDeadCount();
		void IncrementRecordKillCount();
		void IncrementRecordEscapeFailedCount();
		BattleEngine.Core.Types.BattleCommMode GetCommMode();
		/// <summary>
		/// The captured unit's id is a uint here, while pokeId elsewhere in these interfaces is a
		/// byte.
		/// </summary>
		void AddCaptured(byte clientID, uint pokeID, ushort ballItemID);
		void NotifyBattleResult(BattleEngine.Core.Types.BattleResult result, BattleEngine.Core.Types.ResultCause cause);
		BattleEngine.Core.Types.BattleResult GetBattleResult();
		BattleEngine.Core.Types.ResultCause GetBattleResultCause();
		BattleEngine.Core.Types.BattleCompetitor GetCompetitor();
		bool IsClientLimitTimeExist();
		/// <summary>
		/// Strict-result and swap-mode checks depend on the rule passed in, not on stored state, so
		/// supply the current BattleRule.
		/// </summary>
		bool IsResultStrictMode(BattleEngine.Core.Types.BattleRule rule);
		bool CheckGameLimitTimeOver();
		bool IsIrekaeMode(BattleEngine.Core.Types.BattleRule rule);
		BattleEngine.Core.Types.BattleGround GetDefaultGround();
		uint GetForceQuitTurnCount();
		bool IsFieldWeatherChangeEnabled();
		bool IsCompetitorScenarioMode();
		byte GetMaxFollowPokeLevel(byte clientID);
		IBattleCalc GetBattleCalc();
		BattleEngine.Core.Types.PokePosition DecideWazaTargetAuto(BattleEngine.BattleEnv.BattleEnv battleEnv, BattleEngine.Daldedor.Unit.BattleUnit unit, BattleEngine.Core.Types.WazaNo waza);
		/// <summary>
		/// The level cap depends on both the receiving client and the fallen unit's level.
		/// </summary>
		uint GetExpLevelCap(byte clientID, byte deadUnitLevel);
		bool HasPlayerGakusyuSouti();
		bool HasPlayerKeikenOmamori();
		int GetExpMultiplier();
		void IncrementRecordWazaCount();
		bool GetSetupStatusFlag(byte flag);
		void IncrementRecordHaneruCount();
		void IncrementRecordWaruagakiCount();
		void IncrementRecordWazaNoEffectCount();
		bool IsExpSeqEnable();
		void AddRecordGainedExp(uint exp);
		void DecrementPlayerItem(byte clientID, ushort itemID);
		void IncrementRecordBallThrowCount();
		void IncrementRecordRecoverItemCount();
		void CalcNatsukiItemUse(BattleEngine.Daldedor.Unit.BattleUnit target, ushort itemID);
	}
