namespace Localization
{
		internal partial class StringDecryptor
		{
				/// <summary>
				/// Each GetStringN method returns cached text slot N and, on the first call, fills
				/// it by decoding the span that starts at the given offset in the embedded table
				/// and runs for the given length. The spans are laid end to end with no gaps: each
				/// offset equals the previous offset plus the previous length. For example, 10204 +
				/// 6 = 10210, which is where slot 350 starts. If one length changes, every later
				/// offset in the run has to shift by the same amount, or the following strings will
				/// decode from the wrong bytes.
				/// </summary>
				public static string GetString349()
				{

						// The first argument must be the same slot number that the null check
						// reads. If they differed, the check would keep finding an empty slot and
						// decode on every call, and DecodeAndCache would fill a slot that some
						// other accessor returns. Once a slot holds a non-null string, that string
						// is returned without touching the table again. The check and the decode
						// are not one atomic step here, so two threads that both arrive before the
						// slot is filled can each reach DecodeAndCache.
						return CachedStrings[349] ?? DecodeAndCache(349, 10204, 6);
				}
				/// <summary>
				/// Starts where slot 349 ends: 10204 + 6 = 10210.
				/// </summary>
				public static string GetString350()
				{

						// This span ends at 10210 + 15 = 10225, which is the offset of slot 351.
						return CachedStrings[350] ?? DecodeAndCache(350, 10210, 15);
				}
				public static string GetString351()
				{

						return CachedStrings[351] ?? DecodeAndCache(351, 10225, 10);
				}
				public static string GetString352()
				{

						return CachedStrings[352] ?? DecodeAndCache(352, 10235, 13);
				}
				public static string GetString353()
				{

						return CachedStrings[353] ?? DecodeAndCache(353, 10248, 6);
				}
				public static string GetString354()
				{

						return CachedStrings[354] ?? DecodeAndCache(354, 10254, 28);
				}
				public static string GetString355()
				{

						return CachedStrings[355] ?? DecodeAndCache(355, 10282, 20);
				}
				public static string GetString356()
				{

						return CachedStrings[356] ?? DecodeAndCache(356, 10302, 23);
				}
				public static string GetString357()
				{

						return CachedStrings[357] ?? DecodeAndCache(357, 10325, 12);
				}
				public static string GetString358()
				{

						// One of the shortest spans in this run, at length 3. It ends at 10337 + 3
						// = 10340, where slot 359 begins.
						return CachedStrings[358] ?? DecodeAndCache(358, 10337, 3);
				}
				/// <summary>
				/// Follows slot 358 directly, with no padding between the two spans.
				/// </summary>
				public static string GetString359()
				{

						return CachedStrings[359] ?? DecodeAndCache(359, 10340, 11);
				}
				public static string GetString360()
				{

						return CachedStrings[360] ?? DecodeAndCache(360, 10351, 14);
				}
				public static string GetString361()
				{

						return CachedStrings[361] ?? DecodeAndCache(361, 10365, 19);
				}
				public static string GetString362()
				{

						return CachedStrings[362] ?? DecodeAndCache(362, 10384, 34);
				}
				public static string GetString363()
				{

						return CachedStrings[363] ?? DecodeAndCache(363, 10418, 8);
				}
				public static string GetString364()
				{

						return CachedStrings[364] ?? DecodeAndCache(364, 10426, 32);
				}
				public static string GetString365()
				{

						return CachedStrings[365] ?? DecodeAndCache(365, 10458, 12);
				}
				public static string GetString366()
				{

						return CachedStrings[366] ?? DecodeAndCache(366, 10470, 36);
				}
				public static string GetString367()
				{

						return CachedStrings[367] ?? DecodeAndCache(367, 10506, 11);
				}
				public static string GetString368()
				{

						return CachedStrings[368] ?? DecodeAndCache(368, 10517, 12);
				}
				public static string GetString369()
				{

						return CachedStrings[369] ?? DecodeAndCache(369, 10529, 34);
				}
				public static string GetString370()
				{

						return CachedStrings[370] ?? DecodeAndCache(370, 10563, 19);
				}
				public static string GetString371()
				{

						return CachedStrings[371] ?? DecodeAndCache(371, 10582, 26);
				}
				public static string GetString372()
				{

						return CachedStrings[372] ?? DecodeAndCache(372, 10608, 20);
				}
				public static string GetString373()
				{

						return CachedStrings[373] ?? DecodeAndCache(373, 10628, 43);
				}
				public static string GetString374()
				{

						// This span ends at 10671 + 37 = 10708, which is the offset slot 375
						// expects.
						return CachedStrings[374] ?? DecodeAndCache(374, 10671, 37);
				}
				public static string GetString375()
				{

						return CachedStrings[375] ?? DecodeAndCache(375, 10708, 34);
				}
				public static string GetString376()
				{

						// At length 57 this is one of the longer spans. Slot 377 starts at 10742 +
						// 57 = 10799.
						return CachedStrings[376] ?? DecodeAndCache(376, 10742, 57);
				}
				public static string GetString377()
				{

						return CachedStrings[377] ?? DecodeAndCache(377, 10799, 19);
				}
				public static string GetString378()
				{

						return CachedStrings[378] ?? DecodeAndCache(378, 10818, 33);
				}
				public static string GetString379()
				{

						return CachedStrings[379] ?? DecodeAndCache(379, 10851, 41);
				}
				public static string GetString380()
				{

						return CachedStrings[380] ?? DecodeAndCache(380, 10892, 14);
				}
				public static string GetString381()
				{

						return CachedStrings[381] ?? DecodeAndCache(381, 10906, 28);
				}
				public static string GetString382()
				{

						return CachedStrings[382] ?? DecodeAndCache(382, 10934, 14);
				}
				public static string GetString383()
				{

						return CachedStrings[383] ?? DecodeAndCache(383, 10948, 17);
				}
				public static string GetString384()
				{

						return CachedStrings[384] ?? DecodeAndCache(384, 10965, 19);
				}
				public static string GetString385()
				{

						return CachedStrings[385] ?? DecodeAndCache(385, 10984, 38);
				}
				public static string GetString386()
				{

						return CachedStrings[386] ?? DecodeAndCache(386, 11022, 11);
				}
				public static string GetString387()
				{

						return CachedStrings[387] ?? DecodeAndCache(387, 11033, 18);
				}
				public static string GetString388()
				{

						return CachedStrings[388] ?? DecodeAndCache(388, 11051, 29);
				}
				public static string GetString389()
				{

						return CachedStrings[389] ?? DecodeAndCache(389, 11080, 8);
				}
				public static string GetString390()
				{

						return CachedStrings[390] ?? DecodeAndCache(390, 11088, 31);
				}
				public static string GetString391()
				{

						return CachedStrings[391] ?? DecodeAndCache(391, 11119, 15);
				}
				public static string GetString392()
				{

						return CachedStrings[392] ?? DecodeAndCache(392, 11134, 19);
				}
				public static string GetString393()
				{

						return CachedStrings[393] ?? DecodeAndCache(393, 11153, 13);
				}
				public static string GetString394()
				{

						return CachedStrings[394] ?? DecodeAndCache(394, 11166, 19);
				}
				public static string GetString395()
				{

						return CachedStrings[395] ?? DecodeAndCache(395, 11185, 12);
				}
				public static string GetString396()
				{

						return CachedStrings[396] ?? DecodeAndCache(396, 11197, 40);
				}
				public static string GetString397()
				{

						return CachedStrings[397] ?? DecodeAndCache(397, 11237, 7);
				}
				public static string GetString398()
				{

						return CachedStrings[398] ?? DecodeAndCache(398, 11244, 14);
				}
				public static string GetString399()
				{

						return CachedStrings[399] ?? DecodeAndCache(399, 11258, 13);
				}
				public static string GetString400()
				{

						// This span ends at 11271 + 54 = 11325, where slot 401 starts.
						return CachedStrings[400] ?? DecodeAndCache(400, 11271, 54);
				}
				public static string GetString401()
				{

						return CachedStrings[401] ?? DecodeAndCache(401, 11325, 10);
				}
				public static string GetString402()
				{

						return CachedStrings[402] ?? DecodeAndCache(402, 11335, 33);
				}
				public static string GetString403()
				{

						// Ends at 11368 + 64 = 11432, the start of slot 404.
						return CachedStrings[403] ?? DecodeAndCache(403, 11368, 64);
				}
				/// <summary>
				/// Slot 404 covers the longest span here, 75 long, from 11432 up to 11507.
				/// </summary>
				public static string GetString404()
				{

						// Slot 405 must start at 11432 + 75 = 11507. Shortening or lengthening
						// this span moves every accessor after it.
						return CachedStrings[404] ?? DecodeAndCache(404, 11432, 75);
				}
				public static string GetString405()
				{

						return CachedStrings[405] ?? DecodeAndCache(405, 11507, 33);
				}
				public static string GetString406()
				{

						return CachedStrings[406] ?? DecodeAndCache(406, 11540, 10);
				}
				public static string GetString407()
				{

						return CachedStrings[407] ?? DecodeAndCache(407, 11550, 22);
				}
				public static string GetString408()
				{

						return CachedStrings[408] ?? DecodeAndCache(408, 11572, 6);
				}
				public static string GetString409()
				{

						return CachedStrings[409] ?? DecodeAndCache(409, 11578, 7);
				}
				public static string GetString410()
				{

						return CachedStrings[410] ?? DecodeAndCache(410, 11585, 17);
				}
				public static string GetString411()
				{

						return CachedStrings[411] ?? DecodeAndCache(411, 11602, 9);
				}
				public static string GetString412()
				{

						return CachedStrings[412] ?? DecodeAndCache(412, 11611, 34);
				}
				public static string GetString413()
				{

						return CachedStrings[413] ?? DecodeAndCache(413, 11645, 9);
				}
				public static string GetString414()
				{

						return CachedStrings[414] ?? DecodeAndCache(414, 11654, 33);
				}
				public static string GetString415()
				{

						return CachedStrings[415] ?? DecodeAndCache(415, 11687, 10);
				}
				public static string GetString416()
				{

						return CachedStrings[416] ?? DecodeAndCache(416, 11697, 25);
				}
				public static string GetString417()
				{

						return CachedStrings[417] ?? DecodeAndCache(417, 11722, 9);
				}
				public static string GetString418()
				{

						return CachedStrings[418] ?? DecodeAndCache(418, 11731, 26);
				}
				public static string GetString419()
				{

						return CachedStrings[419] ?? DecodeAndCache(419, 11757, 42);
				}
				public static string GetString420()
				{

						return CachedStrings[420] ?? DecodeAndCache(420, 11799, 6);
				}
				public static string GetString421()
				{

						return CachedStrings[421] ?? DecodeAndCache(421, 11805, 17);
				}
				public static string GetString422()
				{

						return CachedStrings[422] ?? DecodeAndCache(422, 11822, 18);
				}
				public static string GetString423()
				{

						return CachedStrings[423] ?? DecodeAndCache(423, 11840, 32);
				}
				public static string GetString424()
				{

						return CachedStrings[424] ?? DecodeAndCache(424, 11872, 31);
				}
				public static string GetString425()
				{

						return CachedStrings[425] ?? DecodeAndCache(425, 11903, 32);
				}
				public static string GetString426()
				{

						return CachedStrings[426] ?? DecodeAndCache(426, 11935, 58);
				}
				public static string GetString427()
				{

						return CachedStrings[427] ?? DecodeAndCache(427, 11993, 10);
				}
				public static string GetString428()
				{

						return CachedStrings[428] ?? DecodeAndCache(428, 12003, 15);
				}
				public static string GetString429()
				{

						return CachedStrings[429] ?? DecodeAndCache(429, 12018, 26);
				}
				public static string GetString430()
				{

						return CachedStrings[430] ?? DecodeAndCache(430, 12044, 11);
				}
				public static string GetString431()
				{

						return CachedStrings[431] ?? DecodeAndCache(431, 12055, 34);
				}
				public static string GetString432()
				{

						return CachedStrings[432] ?? DecodeAndCache(432, 12089, 56);
				}
				public static string GetString433()
				{

						return CachedStrings[433] ?? DecodeAndCache(433, 12145, 33);
				}
				public static string GetString434()
				{

						return CachedStrings[434] ?? DecodeAndCache(434, 12178, 17);
				}
				public static string GetString435()
				{

						return CachedStrings[435] ?? DecodeAndCache(435, 12195, 18);
				}
				public static string GetString436()
				{

						return CachedStrings[436] ?? DecodeAndCache(436, 12213, 27);
				}
				public static string GetString437()
				{

						return CachedStrings[437] ?? DecodeAndCache(437, 12240, 8);
				}
				public static string GetString438()
				{

						return CachedStrings[438] ?? DecodeAndCache(438, 12248, 16);
				}
				public static string GetString439()
				{

						return CachedStrings[439] ?? DecodeAndCache(439, 12264, 9);
				}
				public static string GetString440()
				{

						return CachedStrings[440] ?? DecodeAndCache(440, 12273, 22);
				}
				public static string GetString441()
				{

						return CachedStrings[441] ?? DecodeAndCache(441, 12295, 22);
				}
				public static string GetString442()
				{

						return CachedStrings[442] ?? DecodeAndCache(442, 12317, 8);
				}
				public static string GetString443()
				{

						// Length 4, ending at 12325 + 4 = 12329, which is slot 444's offset.
						return CachedStrings[443] ?? DecodeAndCache(443, 12325, 4);
				}
				public static string GetString444()
				{

						return CachedStrings[444] ?? DecodeAndCache(444, 12329, 19);
				}
				public static string GetString445()
				{

						return CachedStrings[445] ?? DecodeAndCache(445, 12348, 53);
				}
				public static string GetString446()
				{

						return CachedStrings[446] ?? DecodeAndCache(446, 12401, 56);
				}
				public static string GetString447()
				{

						return CachedStrings[447] ?? DecodeAndCache(447, 12457, 63);
				}
				public static string GetString448()
				{

						// Ends at 12520 + 64 = 12584, where slot 449 begins.
						return CachedStrings[448] ?? DecodeAndCache(448, 12520, 64);
				}
				public static string GetString449()
				{

						return CachedStrings[449] ?? DecodeAndCache(449, 12584, 9);
				}
				public static string GetString450()
				{

						return CachedStrings[450] ?? DecodeAndCache(450, 12593, 27);
				}
				public static string GetString451()
				{

						return CachedStrings[451] ?? DecodeAndCache(451, 12620, 8);
				}
				public static string GetString452()
				{

						return CachedStrings[452] ?? DecodeAndCache(452, 12628, 16);
				}
				public static string GetString453()
				{

						return CachedStrings[453] ?? DecodeAndCache(453, 12644, 24);
				}
				public static string GetString454()
				{

						return CachedStrings[454] ?? DecodeAndCache(454, 12668, 15);
				}
				public static string GetString455()
				{

						return CachedStrings[455] ?? DecodeAndCache(455, 12683, 18);
				}
				public static string GetString456()
				{

						return CachedStrings[456] ?? DecodeAndCache(456, 12701, 11);
				}
				public static string GetString457()
				{

						return CachedStrings[457] ?? DecodeAndCache(457, 12712, 35);
				}
				public static string GetString458()
				{

						return CachedStrings[458] ?? DecodeAndCache(458, 12747, 25);
				}
				public static string GetString459()
				{

						// Length 3, so slot 460 starts at 12772 + 3 = 12775.
						return CachedStrings[459] ?? DecodeAndCache(459, 12772, 3);
				}
				public static string GetString460()
				{

						return CachedStrings[460] ?? DecodeAndCache(460, 12775, 13);
				}
				public static string GetString461()
				{

						return CachedStrings[461] ?? DecodeAndCache(461, 12788, 10);
				}
				public static string GetString462()
				{

						return CachedStrings[462] ?? DecodeAndCache(462, 12798, 26);
				}
				public static string GetString463()
				{

						return CachedStrings[463] ?? DecodeAndCache(463, 12824, 11);
				}
				public static string GetString464()
				{

						return CachedStrings[464] ?? DecodeAndCache(464, 12835, 13);
				}
				public static string GetString465()
				{

						return CachedStrings[465] ?? DecodeAndCache(465, 12848, 5);
				}
				public static string GetString466()
				{

						return CachedStrings[466] ?? DecodeAndCache(466, 12853, 10);
				}
				public static string GetString467()
				{

						return CachedStrings[467] ?? DecodeAndCache(467, 12863, 44);
				}
				public static string GetString468()
				{

						return CachedStrings[468] ?? DecodeAndCache(468, 12907, 22);
				}
				public static string GetString469()
				{

						return CachedStrings[469] ?? DecodeAndCache(469, 12929, 20);
				}
				public static string GetString470()
				{

						return CachedStrings[470] ?? DecodeAndCache(470, 12949, 30);
				}
				public static string GetString471()
				{

						return CachedStrings[471] ?? DecodeAndCache(471, 12979, 17);
				}
				public static string GetString472()
				{

						return CachedStrings[472] ?? DecodeAndCache(472, 12996, 10);
				}
				public static string GetString473()
				{

						return CachedStrings[473] ?? DecodeAndCache(473, 13006, 24);
				}
				public static string GetString474()
				{

						return CachedStrings[474] ?? DecodeAndCache(474, 13030, 18);
				}
				public static string GetString475()
				{

						return CachedStrings[475] ?? DecodeAndCache(475, 13048, 7);
				}
				public static string GetString476()
				{

						return CachedStrings[476] ?? DecodeAndCache(476, 13055, 33);
				}
				public static string GetString477()
				{

						return CachedStrings[477] ?? DecodeAndCache(477, 13088, 6);
				}
				public static string GetString478()
				{

						return CachedStrings[478] ?? DecodeAndCache(478, 13094, 14);
				}
				public static string GetString479()
				{

						return CachedStrings[479] ?? DecodeAndCache(479, 13108, 11);
				}
				public static string GetString480()
				{

						return CachedStrings[480] ?? DecodeAndCache(480, 13119, 20);
				}
				public static string GetString481()
				{

						return CachedStrings[481] ?? DecodeAndCache(481, 13139, 24);
				}
				public static string GetString482()
				{

						return CachedStrings[482] ?? DecodeAndCache(482, 13163, 6);
				}
				public static string GetString483()
				{

						return CachedStrings[483] ?? DecodeAndCache(483, 13169, 35);
				}
				public static string GetString484()
				{

						return CachedStrings[484] ?? DecodeAndCache(484, 13204, 33);
				}
				public static string GetString485()
				{

						return CachedStrings[485] ?? DecodeAndCache(485, 13237, 23);
				}
				public static string GetString486()
				{

						return CachedStrings[486] ?? DecodeAndCache(486, 13260, 43);
				}
				public static string GetString487()
				{

						return CachedStrings[487] ?? DecodeAndCache(487, 13303, 6);
				}
				public static string GetString488()
				{

						return CachedStrings[488] ?? DecodeAndCache(488, 13309, 4);
				}
				public static string GetString489()
				{

						return CachedStrings[489] ?? DecodeAndCache(489, 13313, 33);
				}
				public static string GetString490()
				{

						return CachedStrings[490] ?? DecodeAndCache(490, 13346, 29);
				}
				public static string GetString491()
				{

						return CachedStrings[491] ?? DecodeAndCache(491, 13375, 11);
				}
				public static string GetString492()
				{

						return CachedStrings[492] ?? DecodeAndCache(492, 13386, 20);
				}
				public static string GetString493()
				{

						return CachedStrings[493] ?? DecodeAndCache(493, 13406, 21);
				}
				public static string GetString494()
				{

						// Length 3, ending at 13427 + 3 = 13430 for slot 495.
						return CachedStrings[494] ?? DecodeAndCache(494, 13427, 3);
				}
				public static string GetString495()
				{

						return CachedStrings[495] ?? DecodeAndCache(495, 13430, 8);
				}
				public static string GetString496()
				{

						return CachedStrings[496] ?? DecodeAndCache(496, 13438, 7);
				}
				public static string GetString497()
				{

						return CachedStrings[497] ?? DecodeAndCache(497, 13445, 39);
				}
				public static string GetString498()
				{

						return CachedStrings[498] ?? DecodeAndCache(498, 13484, 26);
				}
				public static string GetString499()
				{

						return CachedStrings[499] ?? DecodeAndCache(499, 13510, 12);
				}
				public static string GetString500()
				{

						return CachedStrings[500] ?? DecodeAndCache(500, 13522, 26);
				}
				public static string GetString501()
				{

						return CachedStrings[501] ?? DecodeAndCache(501, 13548, 57);
				}
				public static string GetString502()
				{

						return CachedStrings[502] ?? DecodeAndCache(502, 13605, 21);
				}
				public static string GetString503()
				{

						return CachedStrings[503] ?? DecodeAndCache(503, 13626, 26);
				}
				public static string GetString504()
				{

						return CachedStrings[504] ?? DecodeAndCache(504, 13652, 33);
				}
				public static string GetString505()
				{

						return CachedStrings[505] ?? DecodeAndCache(505, 13685, 40);
				}
				public static string GetString506()
				{

						return CachedStrings[506] ?? DecodeAndCache(506, 13725, 18);
				}
				public static string GetString507()
				{

						return CachedStrings[507] ?? DecodeAndCache(507, 13743, 20);
				}
				public static string GetString508()
				{

						return CachedStrings[508] ?? DecodeAndCache(508, 13763, 21);
				}
				public static string GetString509()
				{

						return CachedStrings[509] ?? DecodeAndCache(509, 13784, 25);
				}
				public static string GetString510()
				{

						return CachedStrings[510] ?? DecodeAndCache(510, 13809, 17);
				}
				public static string GetString511()
				{

						return CachedStrings[511] ?? DecodeAndCache(511, 13826, 7);
				}
				public static string GetString512()
				{

						return CachedStrings[512] ?? DecodeAndCache(512, 13833, 7);
				}
				public static string GetString513()
				{

						return CachedStrings[513] ?? DecodeAndCache(513, 13840, 26);
				}
				public static string GetString514()
				{

						return CachedStrings[514] ?? DecodeAndCache(514, 13866, 27);
				}
				public static string GetString515()
				{

						return CachedStrings[515] ?? DecodeAndCache(515, 13893, 8);
				}
				public static string GetString516()
				{

						return CachedStrings[516] ?? DecodeAndCache(516, 13901, 20);
				}
				public static string GetString517()
				{

						return CachedStrings[517] ?? DecodeAndCache(517, 13921, 50);
				}
				public static string GetString518()
				{

						return CachedStrings[518] ?? DecodeAndCache(518, 13971, 18);
				}
				public static string GetString519()
				{

						return CachedStrings[519] ?? DecodeAndCache(519, 13989, 12);
				}
				public static string GetString520()
				{

						return CachedStrings[520] ?? DecodeAndCache(520, 14001, 18);
				}
				public static string GetString521()
				{

						return CachedStrings[521] ?? DecodeAndCache(521, 14019, 40);
				}
				public static string GetString522()
				{

						return CachedStrings[522] ?? DecodeAndCache(522, 14059, 42);
				}
				public static string GetString523()
				{

						return CachedStrings[523] ?? DecodeAndCache(523, 14101, 24);
				}
				public static string GetString524()
				{

						return CachedStrings[524] ?? DecodeAndCache(524, 14125, 11);
				}
				public static string GetString525()
				{

						return CachedStrings[525] ?? DecodeAndCache(525, 14136, 21);
				}
				public static string GetString526()
				{

						return CachedStrings[526] ?? DecodeAndCache(526, 14157, 10);
				}
				public static string GetString527()
				{

						return CachedStrings[527] ?? DecodeAndCache(527, 14167, 14);
				}
				public static string GetString528()
				{

						return CachedStrings[528] ?? DecodeAndCache(528, 14181, 6);
				}
				public static string GetString529()
				{

						return CachedStrings[529] ?? DecodeAndCache(529, 14187, 18);
				}
				public static string GetString530()
				{

						return CachedStrings[530] ?? DecodeAndCache(530, 14205, 21);
				}
				public static string GetString531()
				{

						return CachedStrings[531] ?? DecodeAndCache(531, 14226, 13);
				}
				public static string GetString532()
				{

						return CachedStrings[532] ?? DecodeAndCache(532, 14239, 27);
				}
				public static string GetString533()
				{

						return CachedStrings[533] ?? DecodeAndCache(533, 14266, 9);
				}
				public static string GetString534()
				{

						return CachedStrings[534] ?? DecodeAndCache(534, 14275, 11);
				}
				public static string GetString535()
				{

						return CachedStrings[535] ?? DecodeAndCache(535, 14286, 26);
				}
				public static string GetString536()
				{

						return CachedStrings[536] ?? DecodeAndCache(536, 14312, 22);
				}
				public static string GetString537()
				{

						return CachedStrings[537] ?? DecodeAndCache(537, 14334, 34);
				}
				public static string GetString538()
				{

						return CachedStrings[538] ?? DecodeAndCache(538, 14368, 21);
				}
				public static string GetString539()
				{

						return CachedStrings[539] ?? DecodeAndCache(539, 14389, 13);
				}
				public static string GetString540()
				{

						// Length 71, so slot 541 starts at 14402 + 71 = 14473.
						return CachedStrings[540] ?? DecodeAndCache(540, 14402, 71);
				}
				public static string GetString541()
				{

						// Length 73, ending at 14473 + 73 = 14546, the offset of slot 542.
						return CachedStrings[541] ?? DecodeAndCache(541, 14473, 73);
				}
				public static string GetString542()
				{

						return CachedStrings[542] ?? DecodeAndCache(542, 14546, 19);
				}
				public static string GetString543()
				{

						return CachedStrings[543] ?? DecodeAndCache(543, 14565, 13);
				}
				public static string GetString544()
				{

						return CachedStrings[544] ?? DecodeAndCache(544, 14578, 40);
				}
				public static string GetString545()
				{

						return CachedStrings[545] ?? DecodeAndCache(545, 14618, 22);
				}
				public static string GetString546()
				{

						return CachedStrings[546] ?? DecodeAndCache(546, 14640, 35);
				}
				public static string GetString547()
				{

						return CachedStrings[547] ?? DecodeAndCache(547, 14675, 45);
				}
				public static string GetString548()
				{

						return CachedStrings[548] ?? DecodeAndCache(548, 14720, 29);
				}
				public static string GetString549()
				{

						return CachedStrings[549] ?? DecodeAndCache(549, 14749, 23);
				}
				public static string GetString550()
				{

						return CachedStrings[550] ?? DecodeAndCache(550, 14772, 26);
				}
				public static string GetString551()
				{

						return CachedStrings[551] ?? DecodeAndCache(551, 14798, 34);
				}
				public static string GetString552()
				{

						return CachedStrings[552] ?? DecodeAndCache(552, 14832, 36);
				}
				public static string GetString553()
				{

						return CachedStrings[553] ?? DecodeAndCache(553, 14868, 39);
				}
				public static string GetString554()
				{

						return CachedStrings[554] ?? DecodeAndCache(554, 14907, 36);
				}
				public static string GetString555()
				{

						return CachedStrings[555] ?? DecodeAndCache(555, 14943, 29);
				}
				public static string GetString556()
				{

						return CachedStrings[556] ?? DecodeAndCache(556, 14972, 30);
				}
				public static string GetString557()
				{

						return CachedStrings[557] ?? DecodeAndCache(557, 15002, 30);
				}
				public static string GetString558()
				{

						// Length 4, so slot 559 starts at 15032 + 4 = 15036.
						return CachedStrings[558] ?? DecodeAndCache(558, 15032, 4);
				}
				public static string GetString559()
				{

						// From here through slot 595 the lengths stay between 9 and 12. The
						// offsets still advance by exactly the previous length, for example 15036
						// + 18 = 15054 for slot 560.
						return CachedStrings[559] ?? DecodeAndCache(559, 15036, 18);
				}
				public static string GetString560()
				{

						return CachedStrings[560] ?? DecodeAndCache(560, 15054, 9);
				}
				public static string GetString561()
				{

						return CachedStrings[561] ?? DecodeAndCache(561, 15063, 11);
				}
				public static string GetString562()
				{

						return CachedStrings[562] ?? DecodeAndCache(562, 15074, 12);
				}
				public static string GetString563()
				{

						return CachedStrings[563] ?? DecodeAndCache(563, 15086, 11);
				}
				public static string GetString564()
				{

						return CachedStrings[564] ?? DecodeAndCache(564, 15097, 11);
				}
				public static string GetString565()
				{

						return CachedStrings[565] ?? DecodeAndCache(565, 15108, 12);
				}
				public static string GetString566()
				{

						return CachedStrings[566] ?? DecodeAndCache(566, 15120, 12);
				}
				public static string GetString567()
				{

						return CachedStrings[567] ?? DecodeAndCache(567, 15132, 9);
				}
				public static string GetString568()
				{

						return CachedStrings[568] ?? DecodeAndCache(568, 15141, 10);
				}
				public static string GetString569()
				{

						return CachedStrings[569] ?? DecodeAndCache(569, 15151, 10);
				}
				public static string GetString570()
				{

						return CachedStrings[570] ?? DecodeAndCache(570, 15161, 10);
				}
				public static string GetString571()
				{

						return CachedStrings[571] ?? DecodeAndCache(571, 15171, 11);
				}
				public static string GetString572()
				{

						return CachedStrings[572] ?? DecodeAndCache(572, 15182, 12);
				}
				public static string GetString573()
				{

						return CachedStrings[573] ?? DecodeAndCache(573, 15194, 12);
				}
				public static string GetString574()
				{

						return CachedStrings[574] ?? DecodeAndCache(574, 15206, 12);
				}
				public static string GetString575()
				{

						return CachedStrings[575] ?? DecodeAndCache(575, 15218, 11);
				}
				public static string GetString576()
				{

						return CachedStrings[576] ?? DecodeAndCache(576, 15229, 12);
				}
				public static string GetString577()
				{

						return CachedStrings[577] ?? DecodeAndCache(577, 15241, 12);
				}
				public static string GetString578()
				{

						return CachedStrings[578] ?? DecodeAndCache(578, 15253, 10);
				}
				public static string GetString579()
				{

						return CachedStrings[579] ?? DecodeAndCache(579, 15263, 12);
				}
				public static string GetString580()
				{

						return CachedStrings[580] ?? DecodeAndCache(580, 15275, 11);
				}
				public static string GetString581()
				{

						return CachedStrings[581] ?? DecodeAndCache(581, 15286, 11);
				}
				public static string GetString582()
				{

						return CachedStrings[582] ?? DecodeAndCache(582, 15297, 11);
				}
				public static string GetString583()
				{

						return CachedStrings[583] ?? DecodeAndCache(583, 15308, 12);
				}
				public static string GetString584()
				{

						return CachedStrings[584] ?? DecodeAndCache(584, 15320, 11);
				}
				public static string GetString585()
				{

						return CachedStrings[585] ?? DecodeAndCache(585, 15331, 11);
				}
				public static string GetString586()
				{

						return CachedStrings[586] ?? DecodeAndCache(586, 15342, 10);
				}
				public static string GetString587()
				{

						return CachedStrings[587] ?? DecodeAndCache(587, 15352, 12);
				}
				public static string GetString588()
				{

						return CachedStrings[588] ?? DecodeAndCache(588, 15364, 11);
				}
				public static string GetString589()
				{

						return CachedStrings[589] ?? DecodeAndCache(589, 15375, 12);
				}
				public static string GetString590()
				{

						return CachedStrings[590] ?? DecodeAndCache(590, 15387, 11);
				}
				public static string GetString591()
				{

						return CachedStrings[591] ?? DecodeAndCache(591, 15398, 11);
				}
				public static string GetString592()
				{

						return CachedStrings[592] ?? DecodeAndCache(592, 15409, 12);
				}
				public static string GetString593()
				{

						return CachedStrings[593] ?? DecodeAndCache(593, 15421, 12);
				}
				public static string GetString594()
				{

						return CachedStrings[594] ?? DecodeAndCache(594, 15433, 12);
				}
				public static string GetString595()
				{

						// Ends at 15445 + 12 = 15457, where slot 596 takes up the sequence with a
						// longer span of 21.
						return CachedStrings[595] ?? DecodeAndCache(595, 15445, 12);
				}
				public static string GetString596()
				{

						// Slot 597 starts at 15457 + 21 = 15478.
						return CachedStrings[596] ?? DecodeAndCache(596, 15457, 21);
				}
				public static string GetString597()
				{

						return CachedStrings[597] ?? DecodeAndCache(597, 15478, 10);
				}
				public static string GetString598()
				{

						return CachedStrings[598] ?? DecodeAndCache(598, 15488, 12);
				}
				public static string GetString599()
				{

						return CachedStrings[599] ?? DecodeAndCache(599, 15500, 37);
				}
				public static string GetString600()
				{

						return CachedStrings[600] ?? DecodeAndCache(600, 15537, 42);
				}
				public static string GetString601()
				{

						return CachedStrings[601] ?? DecodeAndCache(601, 15579, 16);
				}
				public static string GetString602()
				{

						return CachedStrings[602] ?? DecodeAndCache(602, 15595, 23);
				}
				public static string GetString603()
				{

						return CachedStrings[603] ?? DecodeAndCache(603, 15618, 21);
				}
				public static string GetString604()
				{

						return CachedStrings[604] ?? DecodeAndCache(604, 15639, 5);
				}
				public static string GetString605()
				{

						return CachedStrings[605] ?? DecodeAndCache(605, 15644, 6);
				}
				public static string GetString606()
				{

						return CachedStrings[606] ?? DecodeAndCache(606, 15650, 7);
				}
				public static string GetString607()
				{

						return CachedStrings[607] ?? DecodeAndCache(607, 15657, 10);
				}
				public static string GetString608()
				{

						// Length 51, ending at 15667 + 51 = 15718 for slot 609.
						return CachedStrings[608] ?? DecodeAndCache(608, 15667, 51);
				}
				public static string GetString609()
				{

						return CachedStrings[609] ?? DecodeAndCache(609, 15718, 14);
				}
				public static string GetString610()
				{

						return CachedStrings[610] ?? DecodeAndCache(610, 15732, 15);
				}
				public static string GetString611()
				{

						return CachedStrings[611] ?? DecodeAndCache(611, 15747, 11);
				}
				public static string GetString612()
				{

						return CachedStrings[612] ?? DecodeAndCache(612, 15758, 35);
				}
				public static string GetString613()
				{

						return CachedStrings[613] ?? DecodeAndCache(613, 15793, 34);
				}
				public static string GetString614()
				{

						return CachedStrings[614] ?? DecodeAndCache(614, 15827, 44);
				}
				public static string GetString615()
				{

						return CachedStrings[615] ?? DecodeAndCache(615, 15871, 32);
				}
				public static string GetString616()
				{

						return CachedStrings[616] ?? DecodeAndCache(616, 15903, 30);
				}
				public static string GetString617()
				{

						return CachedStrings[617] ?? DecodeAndCache(617, 15933, 13);
				}
				public static string GetString618()
				{

						return CachedStrings[618] ?? DecodeAndCache(618, 15946, 16);
				}
				public static string GetString619()
				{

						return CachedStrings[619] ?? DecodeAndCache(619, 15962, 20);
				}
				public static string GetString620()
				{

						return CachedStrings[620] ?? DecodeAndCache(620, 15982, 43);
				}
				public static string GetString621()
				{

						return CachedStrings[621] ?? DecodeAndCache(621, 16025, 36);
				}
				public static string GetString622()
				{

						return CachedStrings[622] ?? DecodeAndCache(622, 16061, 18);
				}
				public static string GetString623()
				{

						return CachedStrings[623] ?? DecodeAndCache(623, 16079, 28);
				}
				public static string GetString624()
				{

						return CachedStrings[624] ?? DecodeAndCache(624, 16107, 10);
				}
				public static string GetString625()
				{

						return CachedStrings[625] ?? DecodeAndCache(625, 16117, 15);
				}
				public static string GetString626()
				{

						return CachedStrings[626] ?? DecodeAndCache(626, 16132, 37);
				}
				public static string GetString627()
				{

						return CachedStrings[627] ?? DecodeAndCache(627, 16169, 21);
				}
				public static string GetString628()
				{

						return CachedStrings[628] ?? DecodeAndCache(628, 16190, 6);
				}
				public static string GetString629()
				{

						return CachedStrings[629] ?? DecodeAndCache(629, 16196, 5);
				}
				public static string GetString630()
				{

						return CachedStrings[630] ?? DecodeAndCache(630, 16201, 41);
				}
				public static string GetString631()
				{

						return CachedStrings[631] ?? DecodeAndCache(631, 16242, 5);
				}
				public static string GetString632()
				{

						return CachedStrings[632] ?? DecodeAndCache(632, 16247, 8);
				}
				public static string GetString633()
				{

						return CachedStrings[633] ?? DecodeAndCache(633, 16255, 7);
				}
				public static string GetString634()
				{

						return CachedStrings[634] ?? DecodeAndCache(634, 16262, 5);
				}
				public static string GetString635()
				{

						return CachedStrings[635] ?? DecodeAndCache(635, 16267, 9);
				}
				public static string GetString636()
				{

						return CachedStrings[636] ?? DecodeAndCache(636, 16276, 13);
				}
				public static string GetString637()
				{

						return CachedStrings[637] ?? DecodeAndCache(637, 16289, 11);
				}
				public static string GetString638()
				{

						return CachedStrings[638] ?? DecodeAndCache(638, 16300, 18);
				}
				public static string GetString639()
				{

						return CachedStrings[639] ?? DecodeAndCache(639, 16318, 12);
				}
				public static string GetString640()
				{

						return CachedStrings[640] ?? DecodeAndCache(640, 16330, 11);
				}
				public static string GetString641()
				{

						return CachedStrings[641] ?? DecodeAndCache(641, 16341, 28);
				}
				public static string GetString642()
				{

						return CachedStrings[642] ?? DecodeAndCache(642, 16369, 9);
				}
				public static string GetString643()
				{

						return CachedStrings[643] ?? DecodeAndCache(643, 16378, 27);
				}
				public static string GetString644()
				{

						return CachedStrings[644] ?? DecodeAndCache(644, 16405, 10);
				}
				public static string GetString645()
				{

						return CachedStrings[645] ?? DecodeAndCache(645, 16415, 26);
				}
				public static string GetString646()
				{

						return CachedStrings[646] ?? DecodeAndCache(646, 16441, 10);
				}
				public static string GetString647()
				{

						return CachedStrings[647] ?? DecodeAndCache(647, 16451, 8);
				}
				public static string GetString648()
				{

						return CachedStrings[648] ?? DecodeAndCache(648, 16459, 35);
				}
				public static string GetString649()
				{

						return CachedStrings[649] ?? DecodeAndCache(649, 16494, 12);
				}
				public static string GetString650()
				{

						return CachedStrings[650] ?? DecodeAndCache(650, 16506, 16);
				}
				public static string GetString651()
				{

						return CachedStrings[651] ?? DecodeAndCache(651, 16522, 8);
				}
				public static string GetString652()
				{

						return CachedStrings[652] ?? DecodeAndCache(652, 16530, 11);
				}
				public static string GetString653()
				{

						return CachedStrings[653] ?? DecodeAndCache(653, 16541, 10);
				}
				public static string GetString654()
				{

						// Length 4, so slot 655 begins at 16551 + 4 = 16555.
						return CachedStrings[654] ?? DecodeAndCache(654, 16551, 4);
				}
				public static string GetString655()
				{

						return CachedStrings[655] ?? DecodeAndCache(655, 16555, 12);
				}
				public static string GetString656()
				{

						return CachedStrings[656] ?? DecodeAndCache(656, 16567, 7);
				}
				public static string GetString657()
				{

						return CachedStrings[657] ?? DecodeAndCache(657, 16574, 8);
				}
				public static string GetString658()
				{

						return CachedStrings[658] ?? DecodeAndCache(658, 16582, 7);
				}
				public static string GetString659()
				{

						return CachedStrings[659] ?? DecodeAndCache(659, 16589, 7);
				}
				public static string GetString660()
				{

						return CachedStrings[660] ?? DecodeAndCache(660, 16596, 8);
				}
				public static string GetString661()
				{

						return CachedStrings[661] ?? DecodeAndCache(661, 16604, 32);
				}
				public static string GetString662()
				{

						return CachedStrings[662] ?? DecodeAndCache(662, 16636, 29);
				}
				public static string GetString663()
				{

						return CachedStrings[663] ?? DecodeAndCache(663, 16665, 26);
				}
				public static string GetString664()
				{

						return CachedStrings[664] ?? DecodeAndCache(664, 16691, 14);
				}
				public static string GetString665()
				{

						return CachedStrings[665] ?? DecodeAndCache(665, 16705, 12);
				}
				public static string GetString666()
				{

						return CachedStrings[666] ?? DecodeAndCache(666, 16717, 10);
				}
				public static string GetString667()
				{

						return CachedStrings[667] ?? DecodeAndCache(667, 16727, 10);
				}
				public static string GetString668()
				{

						// Length 54, ending at 16737 + 54 = 16791, the start of slot 669.
						return CachedStrings[668] ?? DecodeAndCache(668, 16737, 54);
				}
				public static string GetString669()
				{

						return CachedStrings[669] ?? DecodeAndCache(669, 16791, 8);
				}
				public static string GetString670()
				{

						return CachedStrings[670] ?? DecodeAndCache(670, 16799, 13);
				}
				public static string GetString671()
				{

						return CachedStrings[671] ?? DecodeAndCache(671, 16812, 8);
				}
				public static string GetString672()
				{

						return CachedStrings[672] ?? DecodeAndCache(672, 16820, 26);
				}
				public static string GetString673()
				{

						return CachedStrings[673] ?? DecodeAndCache(673, 16846, 5);
				}
				public static string GetString674()
				{

						return CachedStrings[674] ?? DecodeAndCache(674, 16851, 9);
				}
				public static string GetString675()
				{

						return CachedStrings[675] ?? DecodeAndCache(675, 16860, 15);
				}
				public static string GetString676()
				{

						return CachedStrings[676] ?? DecodeAndCache(676, 16875, 6);
				}
				public static string GetString677()
				{

						return CachedStrings[677] ?? DecodeAndCache(677, 16881, 11);
				}
				public static string GetString678()
				{

						return CachedStrings[678] ?? DecodeAndCache(678, 16892, 7);
				}
				public static string GetString679()
				{

						return CachedStrings[679] ?? DecodeAndCache(679, 16899, 21);
				}
				public static string GetString680()
				{

						return CachedStrings[680] ?? DecodeAndCache(680, 16920, 6);
				}
				public static string GetString681()
				{

						return CachedStrings[681] ?? DecodeAndCache(681, 16926, 23);
				}
				public static string GetString682()
				{

						return CachedStrings[682] ?? DecodeAndCache(682, 16949, 10);
				}
				public static string GetString683()
				{

						return CachedStrings[683] ?? DecodeAndCache(683, 16959, 9);
				}
				public static string GetString684()
				{

						return CachedStrings[684] ?? DecodeAndCache(684, 16968, 30);
				}
				public static string GetString685()
				{

						return CachedStrings[685] ?? DecodeAndCache(685, 16998, 12);
				}
				public static string GetString686()
				{

						return CachedStrings[686] ?? DecodeAndCache(686, 17010, 26);
				}
				public static string GetString687()
				{

						return CachedStrings[687] ?? DecodeAndCache(687, 17036, 31);
				}
				public static string GetString688()
				{

						return CachedStrings[688] ?? DecodeAndCache(688, 17067, 21);
				}
				public static string GetString689()
				{

						return CachedStrings[689] ?? DecodeAndCache(689, 17088, 20);
				}
				public static string GetString690()
				{

						return CachedStrings[690] ?? DecodeAndCache(690, 17108, 8);
				}
				public static string GetString691()
				{

						return CachedStrings[691] ?? DecodeAndCache(691, 17116, 8);
				}
				public static string GetString692()
				{

						return CachedStrings[692] ?? DecodeAndCache(692, 17124, 12);
				}
				public static string GetString693()
				{

						return CachedStrings[693] ?? DecodeAndCache(693, 17136, 13);
				}
				public static string GetString694()
				{

						return CachedStrings[694] ?? DecodeAndCache(694, 17149, 10);
				}
				public static string GetString695()
				{

						return CachedStrings[695] ?? DecodeAndCache(695, 17159, 10);
				}
				public static string GetString696()
				{

						return CachedStrings[696] ?? DecodeAndCache(696, 17169, 14);
				}
				public static string GetString697()
				{

						return CachedStrings[697] ?? DecodeAndCache(697, 17183, 9);
				}
				public static string GetString698()
				{

						return CachedStrings[698] ?? DecodeAndCache(698, 17192, 8);
				}
				/// <summary>
				/// The last accessor in this run. Its span ends at 17200 + 28 = 17228, so slots 349
				/// to 699 together take up 17228 − 10204 = 7024 positions of the table. A slot
				/// added after this one would start at 17228 to keep the spans contiguous.
				/// </summary>
				public static string GetString699()
				{

						// The slot number, the offset and the length must agree with each other
						// and with slot 698, which ends at 17192 + 8 = 17200.
						return CachedStrings[699] ?? DecodeAndCache(699, 17200, 28);
				}
		}
}
