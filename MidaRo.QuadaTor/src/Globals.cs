/*
 * Collects small static helpers used elsewhere in the program: building a string list from
 * optional arguments, mapping color names to XNA colors, a grid distance and a plane distance, and
 * turning a pressed key into a character. None of them keeps state between calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NLog;

namespace MidaRo.QuadaTor
{
    public static class Globals
    {
        // allow creation of lists of 1 to 15 strings
        public static List<string> CreateStringList(string a1, string a2 = null, string a3 = null, string a4 = null, string a5 = null, string a6 = null, string a7 = null, string a8 = null, 
            string a9 = null, string a10 = null, string a11 = null, string a12 = null, string a13 = null, string a14 = null, string a15 = null)
        {
            List<string> myStrings = new List<string>();

            // The first argument is added even when null, but later nulls are skipped, so
            // CreateStringList("a", null, "c") gives ["a", "c"].
            myStrings.Add(a1);

            if (a2 != null)
                myStrings.Add(a2);
            if (a3 != null)
                myStrings.Add(a3);
            if (a4 != null)
                myStrings.Add(a4);
            if (a5 != null)
                myStrings.Add(a5);
            if (a6 != null)
                myStrings.Add(a6);
            if (a7 != null)
                myStrings.Add(a7);
            if (a8 != null)
                myStrings.Add(a8);
            if (a9 != null)
                myStrings.Add(a9);
            if (a10 != null)
                myStrings.Add(a10);

            if (a11 != null)
                myStrings.Add(a11);
            if (a12 != null)
                myStrings.Add(a12);
            if (a13 != null)
                myStrings.Add(a13);
            if (a14 != null)
                myStrings.Add(a14);
            if (a15 != null)
                myStrings.Add(a15);

            return myStrings;
        }

        // Convert a string into a predefined color
        public static Color StringToColor(string aValue)
        {
            // Matching is exact and case-sensitive. Both wheat and tan give Wheat, and blue gives
            // DodgerBlue rather than Blue. Any other name, including null, falls through to Black.
            switch (aValue)
            {
                case "wheat":
                case "tan":
                    return Color.Wheat;

                case "red":
                    return Color.Red;

                case "blue":
                    return Color.DodgerBlue;

                case "green":
                    return Color.Green;

                case "white":
                    return Color.White;

                case "gray":
                    return Color.Gray;

                case "dkgray":
                    return Color.DarkGray;

                case "yellow":
                    return Color.Yellow;

                case "olive":
                    return Color.Olive;

                case "olivedrab":
                    return Color.OliveDrab;

                case "orange":
                    return Color.Orange;

                case "yellowgreen":
                    return Color.YellowGreen;

                case "violet":
                    return Color.Violet;

                default:
                    return Color.Black;
            }
        }

        public static int SquareDistance(int aFRow, int aFCol, int aTRow, int aTCol)
        {
            // Returns the larger of the row and column differences, which counts moves on a grid
            // where diagonal steps are allowed. From (2,3) to (5,4) gives max(3,1) = 3.
            int v = Math.Abs(aFRow - aTRow);
            int h = Math.Abs(aFCol - aTCol);

            int res;

            if (v > h)
                res = v;
            else
                res = h;

            return res;
        }

        /// <summary>
        /// Plain Euclidean distance; (0,0) to (3,4) gives sqrt(9+16) = 5.
        /// </summary>
        public static double Distance2D(double x1, double y1, double x2, double y2)
        {
            double pow1 = Math.Pow((x2 - x1), 2);
            double pow2 = Math.Pow((y2 - y1), 2);
            return (Math.Sqrt(pow1 + pow2));

        }

        public static bool IsPrintableChar(KeyboardState aKeyboardStateCurrent, Keys aKey, out char aChar)
        {
            char outchar = ' ';
            char resultchar;

            const int MinKey = (int)Keys.A;
            const int MaxKey = (int)Keys.Z;

            if (aKey >= (Keys)MinKey && aKey <= (Keys)MaxKey)
            {
                // In XNA the letter keys A to Z carry the values of the upper-case ASCII letters,
                // so the key value is the character. Adding 32 moves it to lower case when neither
                // shift key is down; for example, A (65) becomes a (97).
                outchar = (char)aKey;

                byte b = (byte)outchar;

                if (aKeyboardStateCurrent.IsKeyDown(Keys.LeftShift) || aKeyboardStateCurrent.IsKeyDown(Keys.RightShift))
                    resultchar = ByteConvert.ByteToChar(b);
                else
                    resultchar = ByteConvert.ByteToChar((byte)(b + 32));    // lower case

                aChar = resultchar;
                return true;
            }

            //
            // Handle NUMBERS 0-9 now.
            const int MinNumKey = (int)Keys.D0;
            const int MaxNumKey = (int)Keys.D9;

            // Digit keys D0 to D9 carry the values of the characters 0 to 9, so the key value
            // converts directly. Shift is not checked here, so a shifted digit still gives the
            // digit.
            if (aKey >= (Keys)MinNumKey && aKey <= (Keys)MaxNumKey)
            {
                byte b = (byte)(int)aKey;
                aChar = ByteConvert.ByteToChar(b);
                return true;
            }

            // Every other key returns false with a space in aChar, because an out parameter must
            // be set on every path.
            aChar = ' ';
            return false;           // not print-printable char
        }
    }
}
