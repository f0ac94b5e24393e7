/*
 * Defines the categories an effect can be filed under as a flag set: each member after Unknown
 * owns one distinct bit, so categories combine with | and are tested with &.
 */
using System;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// The groups an effect belongs to; an effect may name several, joined with |.
    /// </summary>
    [Flags]
    public enum EffectCategory : long
    {
        /// <summary>
        /// The empty set; test for it with ==, since HasFlag(Unknown) is true for every value.
        /// </summary>
        Unknown = 0,
        Adjust = 1L << 0,
        AdjustPhoto = 1L << 1,
        Adjustment = 1L << 2,
        Art = 1L << 3,
        Artistic = 1L << 4,
        Basic = 1L << 5,
        BlackWhite = 1L << 6,
        Blur = 1L << 7,
        BlurAndSharpen = 1L << 8,
        Blurs = 1L << 9,
        Color = 1L << 10,
        ColorEnhancement = 1L << 11,
        ColorTone = 1L << 12,
        Colors = 1L << 13,
        CommonEffects = 1L << 14,
        Corrections = 1L << 15,
        CorrectiveAndAdjustment = 1L << 16,
        Detail = 1L << 17,
        DetailsAndTexture = 1L << 18,
        Distort = 1L << 19,
        Enhancement = 1L << 20,
        Filter = 1L << 21,
        Geometric = 1L << 22,
        Lighting = 1L << 23,
        MapColors = 1L << 24,
        Others = 1L << 25,
        Pixelate = 1L << 26,
        Popular = 1L << 27,
        Portrait = 1L << 28,
        Retro = 1L << 29,
        Sharpen = 1L << 30,
        /// <summary>
        /// From this bit on, the values exceed int's range, which is why the enum's base type is
        /// long.
        /// </summary>
        Special = 1L << 31,
        SpecialEffects = 1L << 32,
        Stylize = 1L << 33,
        Stylized = 1L << 34
    }
}
