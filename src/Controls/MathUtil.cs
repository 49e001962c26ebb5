/*
 * Parses numeric text, clamps it into an inclusive range, and steps it by one without leaving that
 * range.
 */
using System;

namespace Environmental_DustTrak_Checkout.Controls {
    public static class MathUtil {
        public static int IncrementDecrementNumber(String num, int minValue, int maxVal, bool increment) {
            // Clamps before stepping, so "abc" with range 5 to 10 becomes 5, and incrementing
            // gives 6.
            int newNum = ValidateNumber(num, minValue, maxVal);

            if (increment) {
                newNum = Math.Min(newNum + 1, maxVal);
            } else {
                newNum = Math.Max(newNum - 1, minValue);
            }

            return newNum;
        }

        public static int ValidateNumber(String newNum, int minValue, int maxValue) {
            int intValue = 0;

            // Unparsable or null text is treated as 0 and then clamped.
            if (!int.TryParse(newNum, out intValue)) {
                return ValidateNumber(0, minValue, maxValue);
            }

            return ValidateNumber(intValue, minValue, maxValue);
        }

        public static int ValidateNumber(int newNum, int minValue, int maxValue) {
            // Max runs before Min, so if minValue exceeds maxValue the result is maxValue.
            newNum = Math.Max(newNum, minValue);
            newNum = Math.Min(newNum, maxValue);
            return newNum;
        }
    }
}
