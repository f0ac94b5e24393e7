/*
 * Checks that property configurations bring values back into their limits. Numbers and points are
 * clamped to a minimum and maximum, point axes separately. Text is cut to a maximum length, and
 * null becomes an empty string.
 */
using System.Windows;
using WP7.Cydemex.PropertyModel;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class PropertyModelTests
    {
        [Fact]
        public void ScalarSettingsClampToTheirRange()
        {
            // The last two arguments act as minimum and maximum. So 25, above the maximum 20,
            // comes back as 20, and -3, below the minimum 2, comes back as 2.
            PropertyConfiguration amount = new DoublePropertyConfiguration(5, 1, 20);
            PropertyConfiguration levels = new Int32PropertyConfiguration(4, 2, 16);
            // Each axis is clamped on its own: (-5, 20) against the box (0, 0) to (10, 10) gives x
            // 0 and y 10.
            PropertyConfiguration center = new PointPropertyConfiguration(new Point(), new Point(0, 0), new Point(10, 10));

            Assert.Equal(20.0, amount.FixValue(25.0));
            Assert.Equal(2, levels.FixValue(-3));
            Assert.Equal(new Point(0, 10), center.FixValue(new Point(-5, 20)));
        }

        [Fact]
        public void TextIsCutToItsMaximumAndNullBecomesEmpty()
        {
            StringPropertyConfiguration text = new StringPropertyConfiguration("x", 5);

            Assert.Equal("abcde", text.FixValue("abcdefgh"));
            Assert.Equal(string.Empty, text.FixValue((object)null));
        }
    }
}
