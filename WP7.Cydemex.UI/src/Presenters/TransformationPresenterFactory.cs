/*
 * Maps a ValidTransformationPresenter value to a new presenter bound to the given view. Create is
 * a single switch with one case per supported value, and nearly every case constructs a presenter
 * directly. RandomEffect instead draws one of twenty effect values and calls Create again with it,
 * and a value the switch does not list gives null. The class keeps no state, so calls do not
 * affect each other beyond the clock-based seed used for the random pick.
 */
using System;
using System.Collections.Generic;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
  /// <summary>
  /// Holds only static members and no fields, so no instance is needed to call Create.
  /// </summary>
  public class TransformationPresenterFactory
  {
    /// <summary>
    /// Returns a new presenter per call rather than a shared one, or null for a value without a
    /// case, so callers must check the result.
    /// </summary>
    public static ITransformationPresenter Create(ITransformationView view, ValidTransformationPresenter presenter)
    {
      // Case order does not matter, since each value matches exactly one case, and every
      // constructor gets the same view passed straight through.
      switch (presenter)
      {
        case ValidTransformationPresenter.AddWatermark:
          return new AddWatermarkTransformationPresenter(view);

        case ValidTransformationPresenter.AspectRatio:
          return new AspectRatioTransformationPresenter(view);

        case ValidTransformationPresenter.Auto3DGlasses:
          return new Auto3DGlassesTransformationPresenter(view);

        case ValidTransformationPresenter.AutoContrast:
          return new AutoContrastTransformationPresenter(view);

        case ValidTransformationPresenter.Bcg:
          return new BcgTransformationPresenter(view);

        case ValidTransformationPresenter.BlackAndWhite:
          return new BlackAndWhiteTransformationPresenter(view);

        case ValidTransformationPresenter.Blur:
          return new BlurTransformationPresenter(view);

        case ValidTransformationPresenter.ColorBalance:
          return new ColorBalanceTransformationPresenter(view);

        case ValidTransformationPresenter.ColoredBorder:
          return new ColoredBorderTransformationPresenter(view);

        case ValidTransformationPresenter.ColorFilter:
          return new ColorFilterTransformationPresenter(view);

        case ValidTransformationPresenter.Colorize:
          return new ColorizeTransformationPresenter(view);

        case ValidTransformationPresenter.ColorSelection:
          return new ColorSelectionTransformationPresenter(view);

        case ValidTransformationPresenter.Crop:
          return new CropTransformationPresenter(view);

        case ValidTransformationPresenter.CrossProcessing:
          return new CrossProcessingTransformationPresenter(view);

        case ValidTransformationPresenter.Crystallize:
          return new CrystallizeTransformationPresenter(view);

        case ValidTransformationPresenter.Diabolical:
          return new DiabolicalTransformationPresenter(view);

        case ValidTransformationPresenter.Diffuse:
          return new DiffuseTransformationPresenter(view);

        case ValidTransformationPresenter.Exposure:
          return new ExposureTransformationPresenter(view);

        case ValidTransformationPresenter.Flip:
          return new FlipTransformationPresenter(view);

        case ValidTransformationPresenter.Glow:
          return new GlowTransformationPresenter(view);

        case ValidTransformationPresenter.GradientBlend:
          return new GradientBlendTransformationPresenter(view);

        case ValidTransformationPresenter.Grain:
          return new GrainTransformationPresenter(view);

        case ValidTransformationPresenter.Grayscale:
          return new GrayscaleTransformationPresenter(view);

        case ValidTransformationPresenter.Hsl:
          return new HslTransformationPresenter(view);

        case ValidTransformationPresenter.Infection:
          return new InfectionTransformationPresenter(view);

        case ValidTransformationPresenter.InfraredFilm:
          return new InfraredFilmTransformationPresenter(view);

        case ValidTransformationPresenter.InstantCamera:
          return new InstantCameraTransformationPresenter(view);

        case ValidTransformationPresenter.Invert:
          // Invert, Mosaic and several other effects here also appear in the random list below, so
          // a change to one of their presenters affects both paths.
          return new InvertTransformationPresenter(view);

        case ValidTransformationPresenter.LensFlare:
          return new LensFlareTransformationPresenter(view);

        case ValidTransformationPresenter.Levels:
          return new LevelsTransformationPresenter(view);

        case ValidTransformationPresenter.LocalContrast:
          return new LocalContrastTransformationPresenter(view);

        case ValidTransformationPresenter.Lomography:
          return new LomographyTransformationPresenter(view);

        case ValidTransformationPresenter.ManualSaturation:
          return new ManualSaturationTransformationPresenter(view);

        case ValidTransformationPresenter.Mirror:
          return new MirrorTransformationPresenter(view);

        case ValidTransformationPresenter.Mosaic:
          return new MosaicTransformationPresenter(view);

        case ValidTransformationPresenter.Multiply:
          return new MultiplyTransformationPresenter(view);

        case ValidTransformationPresenter.Neon:
          return new NeonTransformationPresenter(view);

        case ValidTransformationPresenter.NightVision:
          return new NightVisionTransformationPresenter(view);

        case ValidTransformationPresenter.Normalize:
          return new NormalizeTransformationPresenter(view);

        case ValidTransformationPresenter.OilPaint:
          return new OilPaintTransformationPresenter(view);

        case ValidTransformationPresenter.OldPhoto:
          return new OldPhotoTransformationPresenter(view);

        case ValidTransformationPresenter.Orton:
          return new OrtonTransformationPresenter(view);

        case ValidTransformationPresenter.PencilSketch:
          return new PencilSketchTransformationPresenter(view);

        case ValidTransformationPresenter.PhotoFrame:
          return new PhotoFrameTransformationPresenter(view);

        case ValidTransformationPresenter.PinchAndBloat:
          return new PinchAndBloatTransformationPresenter(view);

        case ValidTransformationPresenter.Posterize:
          return new PosterizeTransformationPresenter(view);

        case ValidTransformationPresenter.PseudoHdr:
          return new PseudoHdrTransformationPresenter(view);

        case ValidTransformationPresenter.Psycho:
          return new PsychoTransformationPresenter(view);

        case ValidTransformationPresenter.Rainbow:
          return new RainbowTransformationPresenter(view);

        case ValidTransformationPresenter.RainDrops:
          return new RainDropsTransformationPresenter(view);

        // This case alone does not construct a presenter itself; it delegates to
        // GetRandomEffectTransformationPresenter, which picks a value and comes back through
        // Create.
        case ValidTransformationPresenter.RandomEffect:
          return GetRandomEffectTransformationPresenter(view);

        case ValidTransformationPresenter.RedEyeRemoval:
          return new RedEyeRemovalTransformationPresenter(view);

        case ValidTransformationPresenter.RemoveNoise:
          return new RemoveNoiseTransformationPresenter(view);

        case ValidTransformationPresenter.Resize:
          return new ResizeTransformationPresenter(view);

        case ValidTransformationPresenter.Retro:
          return new RetroTransformationPresenter(view);

        case ValidTransformationPresenter.Rotate:
          return new RotateTransformationPresenter(view);

        case ValidTransformationPresenter.Sepia:
          return new SepiaTransformationPresenter(view);

        case ValidTransformationPresenter.Sabattier:
          return new SabattierTransformationPresenter(view);

        case ValidTransformationPresenter.SilentMovie:
          return new SilentMovieTransformationPresenter(view);

        // The enum value is plural and the presenter class singular.
        case ValidTransformationPresenter.ShadowsHighlights:
          return new ShadowHighlightTransformationPresenter(view);

        case ValidTransformationPresenter.Sharpen:
          return new SharpenTransformationPresenter(view);

        case ValidTransformationPresenter.SmartBlur:
          return new SmartBlurTransformationPresenter(view);

        case ValidTransformationPresenter.SmoothEdges:
          return new SmoothEdgesTransformationPresenter(view);

        case ValidTransformationPresenter.SoftenPortrait:
          return new SoftenPortraitTransformationPresenter(view);

        case ValidTransformationPresenter.Stamp:
          return new StampTransformationPresenter(view);

        case ValidTransformationPresenter.SunnyDay:
          return new SunnyDayTransformationPresenter(view);

        case ValidTransformationPresenter.TiltShift:
          return new TiltShiftTransformationPresenter(view);

        case ValidTransformationPresenter.Velvia:
          return new VelviaTransformationPresenter(view);

        case ValidTransformationPresenter.Vignette:
          return new VignetteTransformationPresenter(view);

        case ValidTransformationPresenter.Vintage:
          return new VintageTransformationPresenter(view);

        case ValidTransformationPresenter.Watercolor:
          return new WatercolorTransformationPresenter(view);

        case ValidTransformationPresenter.WhiteBalance:
          return new WhiteBalanceTransformationPresenter(view);

        case ValidTransformationPresenter.ZoomBlur:
          return new ZoomBlurTransformationPresenter(view);

        // Any value without a case, including a new enum member that has not been given one, lands
        // here and yields null rather than an exception.
        default:
          return null;
      }
    }

    /// <summary>
    /// Chooses one of a fixed list of effects and builds its presenter. The list holds no
    /// RandomEffect, so the call back into Create ends after one step.
    /// </summary>
    private static ITransformationPresenter GetRandomEffectTransformationPresenter(ITransformationView view)
    {
      // Twenty values are listed and rebuilt on every call; adding or removing one changes the
      // range passed to Next below.
      var validPresenters = new List<ValidTransformationPresenter>();
      validPresenters.Add(ValidTransformationPresenter.Crystallize);
      validPresenters.Add(ValidTransformationPresenter.Diabolical);
      validPresenters.Add(ValidTransformationPresenter.Diffuse);
      validPresenters.Add(ValidTransformationPresenter.Infection);
      validPresenters.Add(ValidTransformationPresenter.Invert);
      validPresenters.Add(ValidTransformationPresenter.Mosaic);
      validPresenters.Add(ValidTransformationPresenter.Neon);
      validPresenters.Add(ValidTransformationPresenter.NightVision);
      validPresenters.Add(ValidTransformationPresenter.OilPaint);
      validPresenters.Add(ValidTransformationPresenter.OldPhoto);
      validPresenters.Add(ValidTransformationPresenter.PencilSketch);
      validPresenters.Add(ValidTransformationPresenter.Psycho);
      validPresenters.Add(ValidTransformationPresenter.Rainbow);
      validPresenters.Add(ValidTransformationPresenter.RainDrops);
      validPresenters.Add(ValidTransformationPresenter.Sabattier);
      validPresenters.Add(ValidTransformationPresenter.SilentMovie);
      validPresenters.Add(ValidTransformationPresenter.SmoothEdges);
      validPresenters.Add(ValidTransformationPresenter.Stamp);
      validPresenters.Add(ValidTransformationPresenter.Watercolor);
      validPresenters.Add(ValidTransformationPresenter.ZoomBlur);

      // The seed is the low 32 bits of the current tick count, which can be negative, and Random
      // takes its absolute value. Because a new generator is made per call, two calls within the
      // same clock tick pick the same effect.
      var randomGenerator = new Random((int)DateTime.Now.Ticks);
      // Next(20) returns 0 through 19, always a valid index into the list; a draw of 7 picks
      // NightVision, the eighth entry.
      var randomNumber = randomGenerator.Next(validPresenters.Count);

      // The chosen value goes through the same switch as a direct request, so the result is the
      // same presenter type a direct request for that effect would give.
      return Create(view, validPresenters[randomNumber]);
    }
  }
}
