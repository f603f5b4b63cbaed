/*
 * Turns an array of pressed keys into typed text in a single pass, building the result from
 * scratch on each call. Shift is detected once for the whole array and then selects the symbol
 * forms of digits and punctuation; without it, the text is lowercased after each key. Back deletes
 * the last character produced earlier from the same array, and keys outside the handled set add
 * nothing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    public class TextBoxHelper
    {
        /// <summary>
        /// Keeps no state between calls; the result depends only on the array passed in.
        /// </summary>
        public static string Convert(Keys[] keys)
        {
            // Checked before the loop, so a Shift key anywhere in the array also affects keys
            // listed before it.
            bool shifted = keys.Contains(Keys.LeftShift) || keys.Contains(Keys.RightShift);
            string ret = "";
            for (int i = 0; i < keys.Length; i++)
            {
                Keys key = keys[i];

                /* SPECIAL CHARACTERS
                 * 
                 * shift + 1 : !
                 * shift + 2 : @
                 * shift + 3 : #
                 * shift + 4 : $
                 * shift + 5 : %
                 * shift + 6 : ^
                 * shift + 7 : &
                 * shift + 8 : *
                 * shift + 9 : (
                 * shift + 0 : )
                 * . : .
                 * " : "
                 * + : +
                 * - : -
                 * / : /
                 * ? : shift + 2xslash
                 * : : shift + ;
                 * ; : ;
                 * " : shift + '
                 * ' : '
                 * | : shift + \
                 * \ : \
                 * } : shift + ]
                 * ] : ]
                 * { : shift + [
                 * [ : [
                 * 
                 */

                if (key == Keys.Back)
                {
                    // Back with nothing built yet is ignored.
                    if (ret.Length > 0)
                    {
                        // Copies every character except the last, so "abc" becomes "ab".
                        char[] chars = ret.ToCharArray(0, ret.Length - 1);
                        ret = "";

                        foreach (char c in chars)
                        {
                            ret += c.ToString();
                        }
                    }
                }
                else if (key >= Keys.A && key <= Keys.Z)
                {
                    // Letter key names are single uppercase letters, so Keys.Q appends "Q", which
                    // the lowercase pass below turns into "q" unless Shift is held.
                    ret += key.ToString();
                }
                else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                {
                    // NumPad0 is 96 in the Keys enum, so NumPad7 (103) appends "7"; Shift has no
                    // effect on keypad digits.
                    ret += ((int)key - 96).ToString();
                }
                else if (key >= Keys.D0 && key <= Keys.D9)
                {
                    // D0 is 48, so D5 (53) gives 5, and with Shift the switch below swaps it for
                    // "%".
                    int n = ((int)key - 48);

                    string numstr = n.ToString();

                    if (shifted)
                    {
                        switch (numstr)
                        {
                            case "1":
                                numstr = "!";
                                break;
                            case "2":
                                numstr = "@";
                                break;
                            case "3":
                                numstr = "#";
                                break;
                            case "4":
                                numstr = "$";
                                break;
                            case "5":
                                numstr = "%";
                                break;
                            case "6":
                                numstr = "^";
                                break;
                            case "7":
                                numstr = "&";
                                break;
                            case "8":
                                numstr = "*";
                                break;
                            case "9":
                                numstr = "(";
                                break;
                            case "0":
                                numstr = ")";
                                break;
                        }
                    }

                    ret += numstr;
                }
                else if (key == Keys.OemPeriod)
                {
                    ret += ".";
                }
                else if (key == Keys.OemTilde)
                {
                    // OemTilde yields an apostrophe whether or not Shift is held.
                    ret += "'";
                }
                else if (key == Keys.Space)
                {
                    ret += " ";
                }
                else if (key == Keys.OemMinus)
                {
                    ret += "-";
                }
                else if (key == Keys.OemPlus)
                {
                    ret += "+";
                }
                else if (key == Keys.OemQuestion & !shifted)
                {
                    ret += "/";
                }
                else if (key == Keys.OemQuestion & shifted)
                {
                    ret += "?";
                }
                else if (key == Keys.OemSemicolon & shifted)
                {
                    // This shifted branch and the ones below must stay above their plain
                    // counterparts, because the plain tests match with or without Shift.
                    ret += ":";
                }
                else if (key == Keys.OemSemicolon)
                {
                    ret += ";";
                }
                else if (key == Keys.OemQuotes & shifted)
                {
                    ret += "\"";
                }
                else if (key == Keys.OemQuotes)
                {
                    ret += "'";
                }
                else if (key == Keys.OemBackslash & shifted)
                {
                    ret += "|";
                }
                else if (key == Keys.OemBackslash)
                {
                    ret += "\\";
                }
                else if (key == Keys.OemCloseBrackets & shifted)
                {
                    ret += "}";
                }
                else if (key == Keys.OemCloseBrackets)
                {
                    ret += "]";
                }
                else if (key == Keys.OemOpenBrackets & shifted)
                {
                    ret += "{";
                }
                else if (key == Keys.OemOpenBrackets)
                {
                    ret += "[";
                }

                // Runs after every key on the whole string so far; it changes only letters, and
                // when Shift is held the letters stay uppercase.
                if (!shifted)
                {
                    ret = ret.ToLower();
                }
            }

            return ret;
        }
    }
}
