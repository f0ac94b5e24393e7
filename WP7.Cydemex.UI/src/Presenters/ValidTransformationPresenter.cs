/*
 * Lists the transformations as members of an enum with no explicit values, so each member's number
 * is its position counted from zero.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Adding, removing or reordering members shifts the number of every later member, so a numeric
    /// value stored or sent elsewhere would then name a different transformation; appending at the
    /// end keeps earlier numbers.
    /// </summary>
    public enum ValidTransformationPresenter
    {
        /// <summary>
        /// First member, so it has the value 0; AspectRatio is 1.
        /// </summary>
        AddWatermark,
        AspectRatio,
        Auto3DGlasses,
        AutoContrast,
        Bcg,
        BlackAndWhite,
        Blur,
        ColorBalance,
        ColoredBorder,
        ColorFilter,
        Colorize,
        ColorSelection,
        Crop,
        CrossProcessing,
        Crystallize,
        Diabolical,
        Diffuse,
        Exposure,
        Flip,
        Glow,
        GradientBlend,
        Grain,
        Grayscale,
        Hsl,
        Infection,
        InfraredFilm,
        InstantCamera,
        Invert,
        LensFlare,
        Levels,
        LocalContrast,
        Lomography,
        ManualSaturation,
        Mirror,
        Mosaic,
        Multiply,
        Neon,
        NightVision,
        Normalize,
        OilPaint,
        OldPhoto,
        Orton,
        PencilSketch,
        PhotoFrame,
        PinchAndBloat,
        Posterize,
        PseudoHdr,
        Psycho,
        Rainbow,
        RainDrops,
        RandomEffect,
        RedEyeRemoval,
        RemoveNoise,
        Resize,
        Retro,
        Rotate,
        Sabattier,
        Sepia,
        ShadowsHighlights,
        SilentMovie,
        Sharpen,
        SmartBlur,
        SmoothEdges,
        SoftenPortrait,
        Stamp,
        SunnyDay,
        TiltShift,
        Velvia,
        Vignette,
        Vintage,
        Watercolor,
        WhiteBalance,
        /// <summary>
        /// Last of 73 members, so its value is 72; C# allows the trailing comma.
        /// </summary>
        ZoomBlur,
    }
}
