/*
 * Represents one 32-bit pixel whose channel bytes B, G, R and A share storage with the int Argb,
 * so writing either view changes the other. With byte 0 lowest on a little-endian platform, Argb
 * reads as A<<24 | R<<16 | G<<8 | B, the order ArgbToInt32 and FastBlur's packing also use.
 * Implicit conversions to and from int let pixels live in int arrays and be read back by plain
 * assignment. Equality, hashing and comparison all go through Argb. The mutating methods change
 * the struct in place, so they only take effect on a Pixel held in a variable, field or array
 * element; on a copy, such as a property result, the change is lost.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace WP7.Cydemex.Imaging
{
    /// <summary>
    /// Explicit layout places B at byte 0 through A at byte 3 and puts Argb over all four, so the
    /// struct is exactly 4 bytes and any int reinterprets as a pixel without conversion.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct Pixel
        : IComparable, IComparable<int>, IEquatable<int>
    {
        [FieldOffset(0)]
        public byte B;
        [FieldOffset(1)]
        public byte G;
        [FieldOffset(2)]
        public byte R;
        [FieldOffset(3)]
        public byte A;

        /// <summary>
        /// Overlaps the four channel fields: on a little-endian platform, setting Argb to
        /// 0x80FF0000 gives A 128, R 255, G 0 and B 0.
        /// </summary>
        [FieldOffset(0)]
        public int Argb;


        /// <summary>
        /// The three-channel form fixes alpha at 255.
        /// </summary>
        public Pixel(byte r, byte g, byte b)
            : this(255, r, g, b)
        {
        }

        public Pixel(byte a, byte r, byte g, byte b)
        {
            // C# makes a struct constructor assign every field, and Argb counts as a field of its
            // own even though it overlaps the bytes. The bytes must be written after it, because
            // writing Argb last would zero them again.
            Argb = 0;
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Each named color builds a new value on every get, with alpha first in FromArgb's
        /// argument order. Transparent is all zeros, the same value as Zero.
        /// </summary>
        public static Pixel Transparent { get { return Pixel.FromArgb(0, 0, 0, 0); } }
        public static Pixel AliceBlue { get { return Pixel.FromArgb(255, 240, 248, 255); } }
        public static Pixel AntiqueWhite { get { return Pixel.FromArgb(255, 250, 235, 215); } }
        public static Pixel Aqua { get { return Pixel.FromArgb(255, 0, 255, 255); } }
        public static Pixel Aquamarine { get { return Pixel.FromArgb(255, 127, 255, 212); } }
        public static Pixel Azure { get { return Pixel.FromArgb(255, 240, 255, 255); } }
        public static Pixel Beige { get { return Pixel.FromArgb(255, 245, 245, 220); } }
        public static Pixel Bisque { get { return Pixel.FromArgb(255, 255, 228, 196); } }
        public static Pixel Black { get { return Pixel.FromArgb(255, 0, 0, 0); } }
        public static Pixel BlanchedAlmond { get { return Pixel.FromArgb(255, 255, 235, 205); } }
        public static Pixel Blue { get { return Pixel.FromArgb(255, 0, 0, 255); } }
        public static Pixel BlueViolet { get { return Pixel.FromArgb(255, 138, 43, 226); } }
        public static Pixel Brown { get { return Pixel.FromArgb(255, 165, 42, 42); } }
        public static Pixel BurlyWood { get { return Pixel.FromArgb(255, 222, 184, 135); } }
        public static Pixel CadetBlue { get { return Pixel.FromArgb(255, 95, 158, 160); } }
        public static Pixel Chartreuse { get { return Pixel.FromArgb(255, 127, 255, 0); } }
        public static Pixel Chocolate { get { return Pixel.FromArgb(255, 210, 105, 30); } }
        public static Pixel Coral { get { return Pixel.FromArgb(255, 255, 127, 80); } }
        public static Pixel CornflowerBlue { get { return Pixel.FromArgb(255, 100, 149, 237); } }
        public static Pixel Cornsilk { get { return Pixel.FromArgb(255, 255, 248, 220); } }
        public static Pixel Crimson { get { return Pixel.FromArgb(255, 220, 20, 60); } }
        /// <summary>
        /// Holds the same value as Aqua, just as Magenta matches Fuchsia, so each pair compares
        /// equal.
        /// </summary>
        public static Pixel Cyan { get { return Pixel.FromArgb(255, 0, 255, 255); } }
        public static Pixel DarkBlue { get { return Pixel.FromArgb(255, 0, 0, 139); } }
        public static Pixel DarkCyan { get { return Pixel.FromArgb(255, 0, 139, 139); } }
        public static Pixel DarkGoldenrod { get { return Pixel.FromArgb(255, 184, 134, 11); } }
        public static Pixel DarkGray { get { return Pixel.FromArgb(255, 169, 169, 169); } }
        public static Pixel DarkGreen { get { return Pixel.FromArgb(255, 0, 100, 0); } }
        public static Pixel DarkKhaki { get { return Pixel.FromArgb(255, 189, 183, 107); } }
        public static Pixel DarkMagenta { get { return Pixel.FromArgb(255, 139, 0, 139); } }
        public static Pixel DarkOliveGreen { get { return Pixel.FromArgb(255, 85, 107, 47); } }
        public static Pixel DarkOrange { get { return Pixel.FromArgb(255, 255, 140, 0); } }
        public static Pixel DarkOrchid { get { return Pixel.FromArgb(255, 153, 50, 204); } }
        public static Pixel DarkRed { get { return Pixel.FromArgb(255, 139, 0, 0); } }
        public static Pixel DarkSalmon { get { return Pixel.FromArgb(255, 233, 150, 122); } }
        public static Pixel DarkSeaGreen { get { return Pixel.FromArgb(255, 143, 188, 139); } }
        public static Pixel DarkSlateBlue { get { return Pixel.FromArgb(255, 72, 61, 139); } }
        public static Pixel DarkSlateGray { get { return Pixel.FromArgb(255, 47, 79, 79); } }
        public static Pixel DarkTurquoise { get { return Pixel.FromArgb(255, 0, 206, 209); } }
        public static Pixel DarkViolet { get { return Pixel.FromArgb(255, 148, 0, 211); } }
        public static Pixel DeepPink { get { return Pixel.FromArgb(255, 255, 20, 147); } }
        public static Pixel DeepSkyBlue { get { return Pixel.FromArgb(255, 0, 191, 255); } }
        public static Pixel DimGray { get { return Pixel.FromArgb(255, 105, 105, 105); } }
        public static Pixel DodgerBlue { get { return Pixel.FromArgb(255, 30, 144, 255); } }
        public static Pixel Firebrick { get { return Pixel.FromArgb(255, 178, 34, 34); } }
        public static Pixel FloralWhite { get { return Pixel.FromArgb(255, 255, 250, 240); } }
        public static Pixel ForestGreen { get { return Pixel.FromArgb(255, 34, 139, 34); } }
        public static Pixel Fuchsia { get { return Pixel.FromArgb(255, 255, 0, 255); } }
        public static Pixel Gainsboro { get { return Pixel.FromArgb(255, 220, 220, 220); } }
        public static Pixel GhostWhite { get { return Pixel.FromArgb(255, 248, 248, 255); } }
        public static Pixel Gold { get { return Pixel.FromArgb(255, 255, 215, 0); } }
        public static Pixel Goldenrod { get { return Pixel.FromArgb(255, 218, 165, 32); } }
        public static Pixel Gray { get { return Pixel.FromArgb(255, 128, 128, 128); } }
        public static Pixel Green { get { return Pixel.FromArgb(255, 0, 128, 0); } }
        public static Pixel GreenYellow { get { return Pixel.FromArgb(255, 173, 255, 47); } }
        public static Pixel Honeydew { get { return Pixel.FromArgb(255, 240, 255, 240); } }
        public static Pixel HotPink { get { return Pixel.FromArgb(255, 255, 105, 180); } }
        public static Pixel IndianRed { get { return Pixel.FromArgb(255, 205, 92, 92); } }
        public static Pixel Indigo { get { return Pixel.FromArgb(255, 75, 0, 130); } }
        public static Pixel Ivory { get { return Pixel.FromArgb(255, 255, 255, 240); } }
        public static Pixel Khaki { get { return Pixel.FromArgb(255, 240, 230, 140); } }
        public static Pixel Lavender { get { return Pixel.FromArgb(255, 230, 230, 250); } }
        public static Pixel LavenderBlush { get { return Pixel.FromArgb(255, 255, 240, 245); } }
        public static Pixel LawnGreen { get { return Pixel.FromArgb(255, 124, 252, 0); } }
        public static Pixel LemonChiffon { get { return Pixel.FromArgb(255, 255, 250, 205); } }
        public static Pixel LightBlue { get { return Pixel.FromArgb(255, 173, 216, 230); } }
        public static Pixel LightCoral { get { return Pixel.FromArgb(255, 240, 128, 128); } }
        public static Pixel LightCyan { get { return Pixel.FromArgb(255, 224, 255, 255); } }
        public static Pixel LightGoldenrodYellow { get { return Pixel.FromArgb(255, 250, 250, 210); } }
        public static Pixel LightGreen { get { return Pixel.FromArgb(255, 144, 238, 144); } }
        public static Pixel LightGray { get { return Pixel.FromArgb(255, 211, 211, 211); } }
        public static Pixel LightPink { get { return Pixel.FromArgb(255, 255, 182, 193); } }
        public static Pixel LightSalmon { get { return Pixel.FromArgb(255, 255, 160, 122); } }
        public static Pixel LightSeaGreen { get { return Pixel.FromArgb(255, 32, 178, 170); } }
        public static Pixel LightSkyBlue { get { return Pixel.FromArgb(255, 135, 206, 250); } }
        public static Pixel LightSlateGray { get { return Pixel.FromArgb(255, 119, 136, 153); } }
        public static Pixel LightSteelBlue { get { return Pixel.FromArgb(255, 176, 196, 222); } }
        public static Pixel LightYellow { get { return Pixel.FromArgb(255, 255, 255, 224); } }
        public static Pixel Lime { get { return Pixel.FromArgb(255, 0, 255, 0); } }
        public static Pixel LimeGreen { get { return Pixel.FromArgb(255, 50, 205, 50); } }
        public static Pixel Linen { get { return Pixel.FromArgb(255, 250, 240, 230); } }
        public static Pixel Magenta { get { return Pixel.FromArgb(255, 255, 0, 255); } }
        public static Pixel Maroon { get { return Pixel.FromArgb(255, 128, 0, 0); } }
        public static Pixel MediumAquamarine { get { return Pixel.FromArgb(255, 102, 205, 170); } }
        public static Pixel MediumBlue { get { return Pixel.FromArgb(255, 0, 0, 205); } }
        public static Pixel MediumOrchid { get { return Pixel.FromArgb(255, 186, 85, 211); } }
        public static Pixel MediumPurple { get { return Pixel.FromArgb(255, 147, 112, 219); } }
        public static Pixel MediumSeaGreen { get { return Pixel.FromArgb(255, 60, 179, 113); } }
        public static Pixel MediumSlateBlue { get { return Pixel.FromArgb(255, 123, 104, 238); } }
        public static Pixel MediumSpringGreen { get { return Pixel.FromArgb(255, 0, 250, 154); } }
        public static Pixel MediumTurquoise { get { return Pixel.FromArgb(255, 72, 209, 204); } }
        public static Pixel MediumVioletRed { get { return Pixel.FromArgb(255, 199, 21, 133); } }
        public static Pixel MidnightBlue { get { return Pixel.FromArgb(255, 25, 25, 112); } }
        public static Pixel MintCream { get { return Pixel.FromArgb(255, 245, 255, 250); } }
        public static Pixel MistyRose { get { return Pixel.FromArgb(255, 255, 228, 225); } }
        public static Pixel Moccasin { get { return Pixel.FromArgb(255, 255, 228, 181); } }
        public static Pixel NavajoWhite { get { return Pixel.FromArgb(255, 255, 222, 173); } }
        public static Pixel Navy { get { return Pixel.FromArgb(255, 0, 0, 128); } }
        public static Pixel OldLace { get { return Pixel.FromArgb(255, 253, 245, 230); } }
        public static Pixel Olive { get { return Pixel.FromArgb(255, 128, 128, 0); } }
        public static Pixel OliveDrab { get { return Pixel.FromArgb(255, 107, 142, 35); } }
        public static Pixel Orange { get { return Pixel.FromArgb(255, 255, 165, 0); } }
        public static Pixel OrangeRed { get { return Pixel.FromArgb(255, 255, 69, 0); } }
        public static Pixel Orchid { get { return Pixel.FromArgb(255, 218, 112, 214); } }
        public static Pixel PaleGoldenrod { get { return Pixel.FromArgb(255, 238, 232, 170); } }
        public static Pixel PaleGreen { get { return Pixel.FromArgb(255, 152, 251, 152); } }
        public static Pixel PaleTurquoise { get { return Pixel.FromArgb(255, 175, 238, 238); } }
        public static Pixel PaleVioletRed { get { return Pixel.FromArgb(255, 219, 112, 147); } }
        public static Pixel PapayaWhip { get { return Pixel.FromArgb(255, 255, 239, 213); } }
        public static Pixel PeachPuff { get { return Pixel.FromArgb(255, 255, 218, 185); } }
        public static Pixel Peru { get { return Pixel.FromArgb(255, 205, 133, 63); } }
        public static Pixel Pink { get { return Pixel.FromArgb(255, 255, 192, 203); } }
        public static Pixel Plum { get { return Pixel.FromArgb(255, 221, 160, 221); } }
        public static Pixel PowderBlue { get { return Pixel.FromArgb(255, 176, 224, 230); } }
        public static Pixel Purple { get { return Pixel.FromArgb(255, 128, 0, 128); } }
        public static Pixel Red { get { return Pixel.FromArgb(255, 255, 0, 0); } }
        public static Pixel RosyBrown { get { return Pixel.FromArgb(255, 188, 143, 143); } }
        public static Pixel RoyalBlue { get { return Pixel.FromArgb(255, 65, 105, 225); } }
        public static Pixel SaddleBrown { get { return Pixel.FromArgb(255, 139, 69, 19); } }
        public static Pixel Salmon { get { return Pixel.FromArgb(255, 250, 128, 114); } }
        public static Pixel SandyBrown { get { return Pixel.FromArgb(255, 244, 164, 96); } }
        public static Pixel SeaGreen { get { return Pixel.FromArgb(255, 46, 139, 87); } }
        public static Pixel SeaShell { get { return Pixel.FromArgb(255, 255, 245, 238); } }
        public static Pixel Sienna { get { return Pixel.FromArgb(255, 160, 82, 45); } }
        public static Pixel Silver { get { return Pixel.FromArgb(255, 192, 192, 192); } }
        public static Pixel SkyBlue { get { return Pixel.FromArgb(255, 135, 206, 235); } }
        public static Pixel SlateBlue { get { return Pixel.FromArgb(255, 106, 90, 205); } }
        public static Pixel SlateGray { get { return Pixel.FromArgb(255, 112, 128, 144); } }
        public static Pixel Snow { get { return Pixel.FromArgb(255, 255, 250, 250); } }
        public static Pixel SpringGreen { get { return Pixel.FromArgb(255, 0, 255, 127); } }
        public static Pixel SteelBlue { get { return Pixel.FromArgb(255, 70, 130, 180); } }
        public static Pixel Tan { get { return Pixel.FromArgb(255, 210, 180, 140); } }
        public static Pixel Teal { get { return Pixel.FromArgb(255, 0, 128, 128); } }
        public static Pixel Thistle { get { return Pixel.FromArgb(255, 216, 191, 216); } }
        public static Pixel Tomato { get { return Pixel.FromArgb(255, 255, 99, 71); } }
        public static Pixel Turquoise { get { return Pixel.FromArgb(255, 64, 224, 208); } }
        public static Pixel Violet { get { return Pixel.FromArgb(255, 238, 130, 238); } }
        public static Pixel Wheat { get { return Pixel.FromArgb(255, 245, 222, 179); } }
        public static Pixel White { get { return Pixel.FromArgb(255, 255, 255, 255); } }
        public static Pixel WhiteSmoke { get { return Pixel.FromArgb(255, 245, 245, 245); } }
        public static Pixel Yellow { get { return Pixel.FromArgb(255, 255, 255, 0); } }
        public static Pixel YellowGreen { get { return Pixel.FromArgb(255, 154, 205, 50); } }

        /// <summary>
        /// The int literal passes through the implicit int conversion.
        /// </summary>
        public static Pixel Zero { get { return (Pixel)0x00000000; } }

        public override bool Equals(object obj)
        {
            // Only a boxed Pixel can match; a boxed int with the same bits returns false here,
            // even though Equals(int) would return true.
            return obj is Pixel && ((Pixel)obj).Argb == Argb;
        }

        public override int GetHashCode()
        {
            // Returning Argb keeps the hash consistent with ==, which also compares Argb.
            return Argb;
        }

        public override string ToString()
        {
            // Putting a char before a string concatenates, giving #AARRGGBB with two uppercase hex
            // digits per channel: Red prints as #FFFF0000.
            return '#' +
                A.ToString("X2") +
                R.ToString("X2") +
                G.ToString("X2") +
                B.ToString("X2");
        }

        public void SetA(int value)
        {
            // Saturates rather than wrapping: 300 stores 255 and -5 stores 0.
            A = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value));
        }

        public void SetR(int value)
        {
            R = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value));
        }

        public void SetG(int value)
        {
            G = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value));
        }

        public void SetB(int value)
        {
            B = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value));
        }

        public void SetA(double value)
        {
            // Adding 0.5 before the truncating cast rounds in-range values to nearest: 127.5
            // stores 128 and 127.4 stores 127, while anything over 255 stores 255.
            A = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value + 0.5));
        }

        public void SetR(double value)
        {
            R = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value + 0.5));
        }

        public void SetG(double value)
        {
            G = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value + 0.5));
        }

        public void SetB(double value)
        {
            B = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value + 0.5));
        }

        public void PreMultiply()
        {
            PreMultiply(A);
        }

        public void PreMultiply(byte alpha)
        {
            // Using alpha + 1 makes the shift by 8 exact at both ends. Alpha 255 gives a factor of
            // 256/256 and leaves the colors unchanged, while alpha 0 clears them. At alpha 127, R
            // 200 becomes 128*200>>8 = 100. A itself is kept.
            int a = alpha + 1;

            R = (byte)((a * R) >> 8);
            G = (byte)((a * G) >> 8);
            B = (byte)((a * B) >> 8);
        }

        public void DeMultiply()
        {
            DeMultiply(A);
        }

        public void DeMultiply(byte alpha)
        {
            int a = alpha + 1;

            // Undoes PreMultiply with the same alpha + 1 divisor: R 100 at alpha 127 gives
            // 25600/128 = 200. The byte cast keeps only the low 8 bits, so a channel larger than
            // alpha wraps; R 1 at alpha 0 gives 256, which is stored as 0.
            R = (byte)((R << 8) / a);
            G = (byte)((G << 8) / a);
            B = (byte)((B << 8) / a);
        }

        /// <summary>
        /// Clears all four bytes, leaving the same value as Zero.
        /// </summary>
        public void BlendZero()
        {
            A = 0;

            R = 0;
            G = 0;
            B = 0;
        }

        public void BlendAlpha(byte alpha)
        {
            // Unlike PreMultiply, this scales alpha as well as the colors by (alpha + 1)/256;
            // alpha 255 leaves the pixel as it is.
            int a = alpha + 1;

            A = (byte)((a * A) >> 8);

            R = (byte)((a * R) >> 8);
            G = (byte)((a * G) >> 8);
            B = (byte)((a * B) >> 8);
        }

        public void BlendInvertAlpha(byte alpha)
        {
            // Uses the complementary factor (256 - alpha)/256. Alpha 0 keeps the pixel, and alpha
            // 255 clears every channel, because 255*1>>8 is 0.
            int a = 256 - alpha;

            A = (byte)((a * A) >> 8);

            R = (byte)((a * R) >> 8);
            G = (byte)((a * G) >> 8);
            B = (byte)((a * B) >> 8);
        }

        public void BlendAdd(Pixel src)
        {
            // The sums are formed as ints before SetA through SetB clamp them, so each channel
            // saturates at 255 rather than wrapping.
            SetA(A + src.A);

            SetR(R + src.R);
            SetG(G + src.G);
            SetB(B + src.B);
        }

        public byte GetMaxColorOffset()
        {
            // Alpha is ignored.
            return Math.Max(R, Math.Max(G, B));
        }

        public byte GetAverage()
        {
            // Integer division truncates: 1, 1 and 2 average to 1.
            return (byte)((R + G + B) / 3);
        }

        public byte GetIntensity()
        {
            // The weights 306, 601 and 117 add up to 1024, so the shift by 10 divides by their
            // total and white stays 255.
            return (byte)(((117 * (B)) + (601 * (G)) + (306 * (R))) >> 10);
        }

        public double ComputeIntensity()
        {
            // Same proportions in doubles, divided by 255 so the result runs from 0 to 1.
            return (0.114 * B + 0.587 * G + 0.299 * R) / 255.0;
        }

        public void ToGray()
        {
            // The weights add up to 1000. The right side reads the old R before R is replaced, and
            // G and B then copy the new R, so the order of these three lines matters. Alpha is
            // kept.
            R = (byte)(((114 * B) + (587 * G) + (299 * R)) / 1000);
            G = R;
            B = R;
        }

        public string ToHexString()
        {
            // Formats the whole int, so the digit order follows Argb's layout. An alpha of 128 or
            // more makes Argb negative, and X8 still prints that as eight hex digits.
            return Argb.ToString("X8");
        }

        public int CompareTo(int other)
        {
            // Compares Argb as a signed int, so pixels with alpha 128 or more sort before those
            // with lower alpha.
            return Argb.CompareTo(other);
        }

        public bool Equals(int other)
        {
            return Argb == other;
        }

        public int CompareTo(object obj)
        {
            // obj must be a boxed int, because the cast unboxes it; any other boxed type, a Pixel
            // included, throws InvalidCastException.
            return Argb.CompareTo((int)obj);
        }

        public static int SizeOf()
        {
            // Matches the Size = 4 in the StructLayout attribute.
            return 4;
        }

        public static Pixel FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Pixel(a, r, g, b);
        }

        public static Pixel FromRgb(byte r, byte g, byte b)
        {
            return new Pixel(r, g, b);
        }

        public static Pixel FromInt32(int argb)
        {
            // An object initializer on a struct starts from all zeros, and setting Argb then fills
            // all four channel bytes at once.
            return new Pixel { Argb = argb };
        }

        public static Pixel FromColor(System.Windows.Media.Color color)
        {
            return new Pixel(color.A, color.R, color.G, color.B);
        }

        public static Pixel FromHexString(string hexString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public static int ArgbToInt32(byte a, byte r, byte g, byte b)
        {
            // Packs in the same order as the in-memory layout on little-endian hardware, where the
            // result equals FromArgb(a, r, g, b).Argb.
            return b | (g << 8) | (r << 16) | (a << 24);
        }

        public static Pixel Lerp(Pixel from, Pixel to, double frac)
        {
            // Interpolates each channel separately with MathHelper.Lerp using the double frac,
            // then passes it through MathHelper.ClampToByte. The struct starts zeroed and all four
            // bytes are then set.
            return new Pixel
            {
                B = MathHelper.ClampToByte(MathHelper.Lerp(from.B, to.B, frac)),
                G = MathHelper.ClampToByte(MathHelper.Lerp(from.G, to.G, frac)),
                R = MathHelper.ClampToByte(MathHelper.Lerp(from.R, to.R, frac)),
                A = MathHelper.ClampToByte(MathHelper.Lerp(from.A, to.A, frac))
            };
        }

        public static Pixel FastLerp(Pixel from, Pixel to, int frac)
        {
            // Same per-channel steps as Lerp, except that frac is an int passed straight to
            // MathHelper.Lerp.
            return new Pixel
            {
                B = MathHelper.ClampToByte(MathHelper.Lerp(from.B, to.B, frac)),
                G = MathHelper.ClampToByte(MathHelper.Lerp(from.G, to.G, frac)),
                R = MathHelper.ClampToByte(MathHelper.Lerp(from.R, to.R, frac)),
                A = MathHelper.ClampToByte(MathHelper.Lerp(from.A, to.A, frac))
            };
        }

        public static bool operator ==(Pixel p1, Pixel p2)
        {
            // Compares all four bytes at once through Argb, in line with Equals and GetHashCode.
            return p1.Argb == p2.Argb;
        }

        public static bool operator !=(Pixel p1, Pixel p2)
        {
            return p1.Argb != p2.Argb;
        }

        /// <summary>
        /// With conversions both ways, a Pixel can be stored in an int[] and an int read back as a
        /// Pixel without a cast; FastBlur's ComputeBlurArray relies on the int-to-Pixel direction.
        /// </summary>
        public static implicit operator int(Pixel p)
        {
            return p.Argb;
        }

        /// <summary>
        /// Reinterprets the bits through FromInt32, so every int is accepted.
        /// </summary>
        public static implicit operator Pixel(int argb)
        {
            return Pixel.FromInt32(argb);
        }
    }
}
