/*
 * Five aspect-ratio choices; None is first and the default value.
 */
namespace WP7.Cydemex.Imaging
{
    public enum AspectsRatios
    {
        None,
        OneOne,
        FourThree,
        ThreeTwo,
        SixteenNine
    }
}
