namespace Localization
{
		/// <summary>
		/// The rest of StringDecryptor: the slot cache, the lookup behind every accessor, and the
		/// accessors that the scripts call beyond slots 349 to 699. The encoded table these slots
		/// are read from is not part of this repository, so no text is decoded here: each slot
		/// yields a marker naming the slot, the same marker every time. Keys built from these
		/// strings (volatile ids) therefore still pair up slot by slot.
		/// </summary>
		internal partial class StringDecryptor
		{
				internal static readonly string[] CachedStrings = new string[754];

				/// <summary>
				/// Fills slot <paramref name="slot"/>. Without the table the span (offset, length) is not
				/// read and the slot holds its marker.
				/// </summary>
				internal static string DecodeAndCache(int slot, int offset, int length)
				{
						return CachedStrings[slot] = "{str:" + slot + "}";
				}

				/// <summary>Accessors whose table span is not known here.</summary>
				private static string Slot(int slot) => CachedStrings[slot] ?? DecodeAndCache(slot, -1, 0);
				public static string GetString7() => Slot(7);
				public static string GetString283() => Slot(283);
				public static string GetString284() => Slot(284);
				public static string GetString290() => Slot(290);
				public static string GetString291() => Slot(291);
				public static string GetString293() => Slot(293);
				public static string GetString294() => Slot(294);
				public static string GetString298() => Slot(298);
				public static string GetString308() => Slot(308);
				public static string GetString309() => Slot(309);
				public static string GetString310() => Slot(310);
				public static string GetString311() => Slot(311);
				public static string GetString312() => Slot(312);
				public static string GetString313() => Slot(313);
				public static string GetString314() => Slot(314);
				public static string GetString315() => Slot(315);
				public static string GetString316() => Slot(316);
				public static string GetString317() => Slot(317);
				public static string GetString318() => Slot(318);
				public static string GetString319() => Slot(319);
				public static string GetString320() => Slot(320);
				public static string GetString321() => Slot(321);
				public static string GetString322() => Slot(322);
				public static string GetString323() => Slot(323);
				public static string GetString324() => Slot(324);
				public static string GetString325() => Slot(325);
				public static string GetString326() => Slot(326);
				public static string GetString327() => Slot(327);
				public static string GetString328() => Slot(328);
				public static string GetString329() => Slot(329);
				public static string GetString330() => Slot(330);
				public static string GetString331() => Slot(331);
				public static string GetString332() => Slot(332);
				public static string GetString333() => Slot(333);
				public static string GetString334() => Slot(334);
				public static string GetString335() => Slot(335);
				public static string GetString336() => Slot(336);
				public static string GetString337() => Slot(337);
				public static string GetString338() => Slot(338);
				public static string GetString339() => Slot(339);
				public static string GetString340() => Slot(340);
				public static string GetString341() => Slot(341);
				public static string GetString342() => Slot(342);
				public static string GetString343() => Slot(343);
				public static string GetString344() => Slot(344);
				public static string GetString345() => Slot(345);
				public static string GetString346() => Slot(346);
				public static string GetString347() => Slot(347);
				public static string GetString348() => Slot(348);
				public static string GetString700() => Slot(700);
				public static string GetString701() => Slot(701);
				public static string GetString702() => Slot(702);
				public static string GetString703() => Slot(703);
				public static string GetString704() => Slot(704);
				public static string GetString705() => Slot(705);
				public static string GetString706() => Slot(706);
				public static string GetString707() => Slot(707);
				public static string GetString708() => Slot(708);
				public static string GetString709() => Slot(709);
				public static string GetString710() => Slot(710);
				public static string GetString711() => Slot(711);
				public static string GetString712() => Slot(712);
				public static string GetString713() => Slot(713);
				public static string GetString714() => Slot(714);
				public static string GetString715() => Slot(715);
				public static string GetString716() => Slot(716);
				public static string GetString717() => Slot(717);
				public static string GetString718() => Slot(718);
				public static string GetString719() => Slot(719);
				public static string GetString720() => Slot(720);
				public static string GetString721() => Slot(721);
				public static string GetString722() => Slot(722);
				public static string GetString723() => Slot(723);
				public static string GetString724() => Slot(724);
				public static string GetString725() => Slot(725);
				public static string GetString726() => Slot(726);
				public static string GetString727() => Slot(727);
				public static string GetString753() => Slot(753);

				/// <summary>Named accessors; without the table each yields a marker naming it.</summary>
				public static string GetBlazeText() => "{str:GetBlazeText}";
				public static string GetOvergrowText() => "{str:GetOvergrowText}";
				public static string GetSwarmText() => "{str:GetSwarmText}";
				public static string GetTorrentText() => "{str:GetTorrentText}";
				public static string gfb() => "{str:gfb}";
				public static string gfc() => "{str:gfc}";
				public static string gng() => "{str:gng}";
				public static string gnh() => "{str:gnh}";
				public static string gni() => "{str:gni}";
				public static string gnj() => "{str:gnj}";
				public static string gnk() => "{str:gnk}";
		}
}
