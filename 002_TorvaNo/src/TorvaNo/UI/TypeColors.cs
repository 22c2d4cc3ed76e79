using System.Collections.Generic;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.UI
{
    /// <summary>
    /// Colour of each Daldedor type for tags, stripes and move effects; Dark and Light are the
    /// shades a type tag draws its background and border with.
    /// </summary>
    public static class TypeColors
    {
        private static readonly Dictionary<DaldedorType, Color> _colors = new()
        {
            [DaldedorType.Normal] = Color.Color8(168, 168, 120), [DaldedorType.Fire] = Color.Color8(240, 128, 48),
            [DaldedorType.Water] = Color.Color8(104, 144, 240), [DaldedorType.Electric] = Color.Color8(248, 208, 48),
            [DaldedorType.Grass] = Color.Color8(120, 200, 80), [DaldedorType.Ice] = Color.Color8(152, 216, 216),
            [DaldedorType.Fighting] = Color.Color8(192, 48, 40), [DaldedorType.Poison] = Color.Color8(160, 64, 160),
            [DaldedorType.Ground] = Color.Color8(224, 192, 104), [DaldedorType.Flying] = Color.Color8(168, 144, 240),
            [DaldedorType.Psychic] = Color.Color8(248, 88, 136), [DaldedorType.Bug] = Color.Color8(168, 184, 32),
            [DaldedorType.Rock] = Color.Color8(184, 160, 56), [DaldedorType.Ghost] = Color.Color8(112, 88, 152),
            [DaldedorType.Dragon] = Color.Color8(112, 56, 248), [DaldedorType.Dark] = Color.Color8(112, 88, 72),
            [DaldedorType.Steel] = Color.Color8(184, 184, 208), [DaldedorType.Fairy] = Color.Color8(238, 153, 172),
        };

        public static Color Get(DaldedorType type) => _colors.TryGetValue(type, out var c) ? c : Colors.White;

        public static Color GetDark(DaldedorType type) => Get(type).Lerp(Colors.Black, 0.35f);

        public static Color GetLight(DaldedorType type) => Get(type).Lerp(Colors.White, 0.35f);
    }
}
