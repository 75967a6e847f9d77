// Stand-in for the Small Basic runtime library (Microsoft.SmallBasic.Library), which no registry
// serves: only the members that the program calls. Numbers are exact decimals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.SmallBasic.Library
{
    public struct Primitive
    {
        private readonly string text;
        private readonly KeyValuePair<string, Primitive>[] array;

        private Primitive(string text, KeyValuePair<string, Primitive>[] array)
        {
            this.text = text;
            this.array = array;
        }

        private KeyValuePair<string, Primitive>[] Pairs => array ?? Array.Empty<KeyValuePair<string, Primitive>>();

        private decimal Number => decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number) ? number : 0;

        public static implicit operator Primitive(string text) => new Primitive(text, null);
        public static implicit operator Primitive(int number) => Of(number);
        public static implicit operator Primitive(double number) => Of((decimal)number);
        private static Primitive Of(decimal number) => number.ToString("G29", CultureInfo.InvariantCulture);

        /// <summary>
        /// Adds as numbers even when a side is text, which counts as 0 here, unlike Small Basic,
        /// which joins the two as strings when either side is not a number.
        /// </summary>
        public static Primitive operator +(Primitive left, Primitive right) => Of(left.Number + right.Number);
        public static Primitive operator -(Primitive left, Primitive right) => Of(left.Number - right.Number);
        public static Primitive operator *(Primitive left, Primitive right) => Of(left.Number * right.Number);
        public static Primitive operator -(Primitive value) => Of(-value.Number);

        internal static bool Greater(Primitive left, Primitive right) => left.Number > right.Number;

        public static bool ConvertToBoolean(Primitive value) => string.Equals(value.text, "True", StringComparison.OrdinalIgnoreCase);

        public static Primitive GetArrayValue(Primitive array, Primitive index)
        {
            string key = index.ToString();
            return array.Pairs.FirstOrDefault(pair => pair.Key == key).Value;
        }

        public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
        {
            string key = index.ToString();
            var pairs = array.Pairs.ToList();
            int at = pairs.FindIndex(pair => pair.Key == key);
            var set = new KeyValuePair<string, Primitive>(key, value);
            if (at < 0) pairs.Add(set); else pairs[at] = set;
            return new Primitive(null, pairs.ToArray());
        }

        public override string ToString() =>
            array == null ? text ?? "" : string.Concat(array.Select(pair => $"{pair.Key}={pair.Value};"));
    }

    public static class Math
    {
        public static Primitive Max(Primitive first, Primitive second) => Primitive.Greater(second, first) ? second : first;
        public static Primitive Min(Primitive first, Primitive second) => Primitive.Greater(first, second) ? second : first;
    }

    public static class TextWindow
    {
        private static bool written;

        public static void WriteLine(Primitive value)
        {
            Console.WriteLine(value);
            written = true;
        }

        public static void PauseIfVisible()
        {
            if (!written) return;
            Console.WriteLine("Press any key to continue...");
            Console.ReadKey(true);
        }
    }
}

namespace Microsoft.SmallBasic.Library.Internal
{
    // A console needs no setting up.
    public static class SmallBasicApplication
    {
        public static void BeginProgram() { }
        public static void EndProgram() { }
    }
}
