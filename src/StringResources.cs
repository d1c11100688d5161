/*
 * Supplies each text the program shows or keys on through one parameterless static method per
 * number. Most methods pass their number to Token and so return a placeholder such as T57. The
 * rest return a value the code must match exactly, taken from the declaring constant or through
 * nameof, so renaming a member or changing a chunk id carries over here at compile time. Some
 * placeholders have composite format items or a file-dialog filter pattern appended to the token,
 * so callers fill them with string.Format or hand them to a dialog. No method keeps state, so the
 * results do not depend on call order.
 */
namespace App.Localization
{
	/// <summary>
	/// The program's own texts. Each is a neutral token made from its number, except where the code
	/// works only with one exact value (a member name, a settings key, a format, a file pattern, a
	/// chunk id): that value is returned as the code fixes it.
	/// </summary>
	internal static class StringResources
	{
		/// <summary>
		/// Builds the placeholder by putting T in front of the decimal number: 11 gives T11 and 215
		/// would give T215. Each token is a single T followed only by digits, so two different
		/// numbers never give the same token. A suffix check such as EndsWith on T37 cannot be
		/// satisfied by another bare token, since T137 ends in 137, not in T37.
		/// </summary>
		private static string Token(int number)
		{
			return "T" + number;
		}

		/// <summary>
		/// Returns the sampler chunk id by reading SamplerChunk.ChunkId rather than a token. Any
		/// code that matches chunk ids through this text therefore agrees with the id that
		/// SamplerChunk is built with and that WaveReader compares against.
		/// </summary>
		public static string GetText3() { return global::a.SamplerChunk.ChunkId; }
		/// <summary>
		/// Returns the instrument chunk id the same way, from InstrumentChunk.ChunkId, so the two
		/// values cannot differ.
		/// </summary>
		public static string GetText5() { return global::a.InstrumentChunk.ChunkId; }
		public static string GetText11() { return Token(11); }
		public static string GetText12() { return Token(12); }
		public static string GetText13() { return Token(13); }
		public static string GetText20() { return Token(20); }
		/// <summary>
		/// nameof yields only the simple member name, Name, not a qualified path, so the text suits
		/// places that look a property up by its name. Renaming Instrument.Name renames this text
		/// with it, or the build fails.
		/// </summary>
		public static string GetText21() { return nameof(global::Acoustics.Instrument.Name); }
		public static string GetText22() { return Token(22); }
		/// <summary>
		/// Custom numeric format with exactly two decimals: 1.5 formats as 1.50 and 2.346 as 2.35.
		/// The dot in a custom format stands for the current culture's decimal separator, so the
		/// output uses a comma under cultures that write decimals that way, unless the caller
		/// passes an invariant format provider.
		/// </summary>
		public static string GetText23() { return "0.00"; }
		public static string GetText24() { return Token(24); }
		public static string GetText25() { return Token(25); }
		public static string GetText26() { return Token(26); }
		public static string GetText27() { return Token(27); }
		public static string GetText28() { return Token(28); }
		/// <summary>
		/// Forms a file-dialog filter in the description|pattern shape. The token is the
		/// description and * plus CardFile.Extension is the pattern, so a dialog given this text
		/// lists only files with the card extension. Taking the extension from CardFile keeps the
		/// filter and the names of saved cards in step.
		/// </summary>
		public static string GetText29() { return Token(29) + "|*" + global::Acoustics.CardFile.Extension; }
		public static string GetText30() { return Token(30); }
		public static string GetText31() { return Token(31); }
		public static string GetText32() { return Token(32); }
		public static string GetText33() { return Token(33); }
		/// <summary>
		/// The token followed by one composite format item. string.Format(GetText34(), x) places x
		/// right after T34, and formatting it with no argument throws FormatException.
		/// </summary>
		public static string GetText34() { return Token(34) + "{0}"; }
		public static string GetText35() { return Token(35); }
		public static string GetText36() { return Token(36); }
		public static string GetText37() { return Token(37); }
		/// <summary>
		/// Three format items that the caller fills in order. The tests pass the form's title, then
		/// the card's file name (or the GetText36 token for a new card), then an empty third part
		/// right after a save or New. After an edit, the tests expect the title to end with the
		/// GetText37 token instead.
		/// </summary>
		public static string GetText38() { return Token(38) + "{0}{1}{2}"; }
		/// <summary>
		/// Same filter shape as GetText29, with a fixed *.wav pattern. GetText207 returns the
		/// matching extension on its own.
		/// </summary>
		public static string GetText39() { return Token(39) + "|*.wav"; }
		public static string GetText40() { return Token(40); }
		public static string GetText41() { return Token(41); }
		public static string GetText42() { return Token(42); }
		public static string GetText43() { return Token(43); }
		public static string GetText44() { return Token(44); }
		public static string GetText45() { return Token(45); }
		public static string GetText46() { return Token(46); }
		public static string GetText47() { return Token(47); }
		public static string GetText48() { return Token(48); }
		public static string GetText49() { return Token(49); }
		public static string GetText50() { return Token(50); }
		public static string GetText51() { return Token(51); }
		public static string GetText52() { return Token(52); }
		public static string GetText53() { return Token(53); }
		public static string GetText54() { return Token(54); }
		public static string GetText55() { return Token(55); }
		public static string GetText56() { return Token(56); }
		public static string GetText57() { return Token(57); }
		public static string GetText58() { return Token(58); }
		public static string GetText59() { return Token(59); }
		public static string GetText60() { return Token(60); }
		public static string GetText61() { return Token(61); }
		public static string GetText62() { return Token(62); }
		public static string GetText63() { return Token(63); }
		public static string GetText64() { return Token(64); }
		public static string GetText65() { return Token(65); }
		public static string GetText66() { return Token(66); }
		public static string GetText67() { return Token(67); }
		public static string GetText68() { return Token(68); }
		public static string GetText69() { return Token(69); }
		public static string GetText70() { return Token(70); }
		public static string GetText71() { return Token(71); }
		public static string GetText72() { return Token(72); }
		public static string GetText73() { return Token(73); }
		public static string GetText74() { return Token(74); }
		public static string GetText75() { return Token(75); }
		public static string GetText76() { return Token(76); }
		public static string GetText77() { return Token(77); }
		public static string GetText78() { return Token(78); }
		public static string GetText79() { return Token(79); }
		public static string GetText80() { return Token(80); }
		public static string GetText81() { return Token(81); }
		public static string GetText82() { return Token(82); }
		public static string GetText83() { return Token(83); }
		public static string GetText84() { return Token(84); }
		public static string GetText85() { return Token(85); }
		public static string GetText86() { return Token(86); }
		public static string GetText87() { return Token(87); }
		public static string GetText88() { return Token(88); }
		public static string GetText89() { return Token(89); }
		public static string GetText90() { return Token(90); }
		public static string GetText91() { return Token(91); }
		public static string GetText92() { return Token(92); }
		public static string GetText93() { return Token(93); }
		public static string GetText94() { return Token(94); }
		public static string GetText95() { return Token(95); }
		public static string GetText96() { return Token(96); }
		public static string GetText97() { return Token(97); }
		public static string GetText98() { return Token(98); }
		public static string GetText99() { return Token(99); }
		public static string GetText100() { return Token(100); }
		public static string GetText101() { return Token(101); }
		public static string GetText102() { return Token(102); }
		public static string GetText103() { return Token(103); }
		public static string GetText104() { return Token(104); }
		public static string GetText105() { return Token(105); }
		public static string GetText106() { return Token(106); }
		public static string GetText107() { return Token(107); }
		public static string GetText108() { return Token(108); }
		public static string GetText109() { return Token(109); }
		public static string GetText110() { return Token(110); }
		public static string GetText111() { return Token(111); }
		public static string GetText112() { return Token(112); }
		public static string GetText113() { return Token(113); }
		public static string GetText114() { return Token(114); }
		public static string GetText115() { return Token(115); }
		public static string GetText116() { return Token(116); }
		public static string GetText117() { return Token(117); }
		public static string GetText118() { return Token(118); }
		public static string GetText119() { return Token(119); }
		public static string GetText120() { return Token(120); }
		public static string GetText121() { return Token(121); }
		public static string GetText135() { return Token(135); }
		public static string GetText137() { return Token(137); }
		public static string GetText138() { return Token(138); }
		public static string GetText139() { return Token(139); }
		public static string GetText140() { return Token(140); }
		/// <summary>
		/// Like GetText34, texts 141 and 142 each take one format item after their token, so each
		/// needs exactly one argument when formatted.
		/// </summary>
		public static string GetText141() { return Token(141) + "{0}"; }
		public static string GetText142() { return Token(142) + "{0}"; }
		public static string GetText143() { return Token(143); }
		public static string GetText144() { return Token(144); }
		public static string GetText145() { return Token(145); }
		public static string GetText146() { return Token(146); }
		public static string GetText147() { return Token(147); }
		public static string GetText148() { return Token(148); }
		public static string GetText149() { return Token(149); }
		public static string GetText150() { return Token(150); }
		public static string GetText151() { return Token(151); }
		public static string GetText152() { return Token(152); }
		public static string GetText153() { return Token(153); }
		public static string GetText154() { return Token(154); }
		public static string GetText155() { return Token(155); }
		public static string GetText156() { return Token(156); }
		public static string GetText157() { return Token(157); }
		public static string GetText158() { return Token(158); }
		public static string GetText159() { return Token(159); }
		public static string GetText160() { return Token(160); }
		public static string GetText161() { return Token(161); }
		public static string GetText162() { return Token(162); }
		public static string GetText163() { return Token(163); }
		public static string GetText164() { return Token(164); }
		public static string GetText165() { return Token(165); }
		public static string GetText166() { return Token(166); }
		public static string GetText167() { return Token(167); }
		public static string GetText168() { return Token(168); }
		public static string GetText169() { return Token(169); }
		public static string GetText170() { return Token(170); }
		public static string GetText171() { return Token(171); }
		public static string GetText172() { return Token(172); }
		public static string GetText173() { return Token(173); }
		public static string GetText174() { return Token(174); }
		public static string GetText175() { return Token(175); }
		public static string GetText176() { return Token(176); }
		public static string GetText177() { return Token(177); }
		public static string GetText178() { return Token(178); }
		public static string GetText179() { return Token(179); }
		public static string GetText180() { return Token(180); }
		public static string GetText181() { return Token(181); }
		public static string GetText182() { return Token(182); }
		public static string GetText183() { return Token(183); }
		public static string GetText184() { return Token(184); }
		public static string GetText185() { return Token(185); }
		public static string GetText186() { return Token(186); }
		public static string GetText187() { return Token(187); }
		public static string GetText188() { return Token(188); }
		public static string GetText189() { return Token(189); }
		public static string GetText190() { return Token(190); }
		public static string GetText191() { return Token(191); }
		public static string GetText192() { return Token(192); }
		public static string GetText193() { return Token(193); }
		public static string GetText194() { return Token(194); }
		public static string GetText195() { return Token(195); }
		public static string GetText196() { return Token(196); }
		public static string GetText197() { return Token(197); }
		public static string GetText198() { return Token(198); }
		public static string GetText199() { return Token(199); }
		public static string GetText200() { return Token(200); }
		public static string GetText201() { return Token(201); }
		public static string GetText202() { return Token(202); }
		public static string GetText203() { return Token(203); }
		public static string GetText204() { return Token(204); }
		public static string GetText205() { return Token(205); }
		public static string GetText206() { return Token(206); }
		/// <summary>
		/// The WAV extension with its leading dot, returned as the exact value rather than a token,
		/// so any comparison or file name built from it uses the real suffix.
		/// </summary>
		public static string GetText207() { return ".wav"; }
		public static string GetText208() { return Token(208); }
		public static string GetText209() { return Token(209); }
		public static string GetText210() { return Token(210); }
		public static string GetText211() { return Token(211); }
		public static string GetText212() { return Token(212); }
		/// <summary>
		/// Settings keys come from nameof on the AppSettings properties: LastCardPath here, then
		/// LastSamplePath and LastImagePath. A key and the property it names cannot drift apart
		/// without a compile error.
		/// </summary>
		public static string GetText213() { return nameof(global::Acoustics.AppSettings.LastCardPath); }
		public static string GetText214() { return nameof(global::Acoustics.AppSettings.LastSamplePath); }
		public static string GetText215() { return nameof(global::Acoustics.AppSettings.LastImagePath); }
	}
}
