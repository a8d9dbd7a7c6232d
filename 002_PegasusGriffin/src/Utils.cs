/*
 * Provides static helpers for input validation and device info. They cover password and e-mail
 * checks, phone patterns, identity number checks, a version comparison against the running app and
 * a flag string builder. Most identity checks follow one pattern: a length test, digit parsing,
 * then a computed control compared with the last character. A FormatException from malformed
 * digits yields false. The DNI and NIE checks share ObtenerLetraDni; the CIF check uses
 * SumarDigitos and ValidarLetraNif.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    static class Utils
    {
        public static bool ComprobarContrasena(string pass)
        {
            // Requires at least 8 characters, including at least one ASCII letter and one ASCII
            // digit. Other characters are allowed but count for neither. So "abcdefg1" passes,
            // "abcdefgh" fails, and a letter like 'ñ' does not satisfy the letter rule.
            if (pass != null && pass.Length >= 8)
            {
                var tiene_letra = false;
                var tiene_digito = false;

                Regex regex_letra = new Regex("[a-zA-Z]");
                Regex regex_num = new Regex("[0-9]"); //Linea -> \d

                foreach (char letter in pass.ToCharArray())
                {
                    if (regex_letra.IsMatch(letter.ToString()))
                    {
                        tiene_letra = true;
                    }
                    else if (regex_num.IsMatch(letter.ToString()))
                    {
                        tiene_digito = true;
                    }
                }

                if (tiene_letra && tiene_digito)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool ComprobarEmail(string mail)
        {
            if (mail != null)
            {
                var pattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";

                Regex regex = new Regex(pattern);
                if (regex.IsMatch(mail))
                {
                    return true;
                }
            }
            return false;
        }


        public static bool EspanaComprobarTelefono(string tel)
        {
            if (tel != null)
            {
                // Four accepted shapes, each an optional international prefix (with +, 00 or bare)
                // followed by a fixed count of digits. Spaces or dashes make every pattern fail.
                // For example, "612345678" and "+34612345678" both match the first pattern.
                Regex prefix_movil_esp = new Regex("^(\\+34|0034|34)?[6|7|8|9][0-9]{8}$");
                Regex prefix_movil_port = new Regex("^(\\+351|00351|351)?[2|9][0-9]{8}$");
                Regex prefix_movil_and = new Regex("^(\\+376|00376|376)?[0-9]{6}$");
                Regex prefix_movil_and2 = new Regex("^(\\+350|00350|350)?[0-9]{8}$");

                return prefix_movil_esp.IsMatch(tel) || prefix_movil_port.IsMatch(tel) ||  prefix_movil_and.IsMatch(tel) || prefix_movil_and2.IsMatch(tel);
            }
            return false;
        }

        public static bool RomaniaComprobarTelefono(string tel)
        {
            if(tel != null)
            {
                // An optional prefix, then exactly 10 digits starting 07, 02 or 03, as in
                // "0712345678" or "+40712345678".
                Regex prefix_movil_rom = new Regex("^(\\+4|4|004)?(07[0-9]{8}|02[0-9]{8}|03[0-9]{8}){1}$");
                return prefix_movil_rom.IsMatch(tel);
            }
            return false;
        }

        public static string ObtenerPlataforma()
        {
            // Maps the Xamarin.Forms runtime platform to a short code. Any platform other than iOS
            // and Android gives "MOVIL".
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "IOS";
                case Device.Android:
                    return "AND";
                default:
                    return "MOVIL";
            }
        }



        /// <summary>
        /// True when the running app version in ModGlobal is at or above the given
        /// major.minor.compilation. With the app at 2.3.5, "2.3.4" and "2.3.5" give true and
        /// "2.4.0" gives false. Null, non-numeric parts or fewer than three parts throw inside the
        /// try and give false; parts beyond the third are ignored.
        /// </summary>
        public static bool VersionCorrecta(string version)
        {
            try
            {
                string[] parts = version.Split('.');
                int major = int.Parse(parts[0]);
                int minor = int.Parse(parts[1]);
                int comp = int.Parse(parts[2]);

                if (ModGlobal.VersionMajor > major) return true;
                if (ModGlobal.VersionMajor == major && ModGlobal.VersionMinor > minor) return true;
                if (ModGlobal.VersionMajor == major && ModGlobal.VersionMinor == minor && ModGlobal.VersionCompilation >= comp) return true;
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// DNI
        /// </summary>
        /// <param name="dni">Dni.</param>
        public static bool DNICorrecto(string dni)
        {
            var res = false;
            try
            {
                if (dni.Length == 9)
                {
                    // The first eight characters are parsed as the number, and its remainder by 23
                    // picks the expected letter. For "12345678Z", 12345678 % 23 = 14, and index 14
                    // of the table is 'Z', so it passes. The letter comparison is case-sensitive.
                    var number = int.Parse(dni.Substring(0, 8));
                    int module = number % 23;
                    if (dni[8] == ObtenerLetraDni(module)) res = true;
                }
            }
            catch (FormatException)
            {

            }
            return res;
        }

        /// <summary>
        /// CIF
        /// </summary>
        /// <param name="cif">Cif.</param>
        public static bool CIFCorrecto(string cif)
        {
            var res = false;
            try
            {
                if (cif.Length == 9)
                {

                    var sumaPares = 0;
                    // Walks positions 1 to 7. Odd positions are doubled and their digits summed;
                    // even positions are added as they are.
                    for (int i = 1; i < 8; i++)
                    {
                        if (i % 2 != 0)
                        {
                            var num = int.Parse(cif[i].ToString()) * 2;
                            sumaPares += SumarDigitos(num);
                        }
                        else
                        {
                            sumaPares += int.Parse(cif[i].ToString());
                        }
                    }
                    // The control is 10 minus the sum's last digit, with 10 mapped to 0. For
                    // "A58818501", the sum is 1+8+7+1+7+5+0 = 29, the last digit is 9 and the
                    // control is 1. 'A' needs the digit form, which matches the final '1'.
                    var lastSum = int.Parse(sumaPares.ToString().Last().ToString());
                    var r = 10 - lastSum;
                    var control = (r == 10) ? 0 : r;
                    res = ValidarLetraNif(control, cif[0], cif[8]);
                }
            }
            catch (FormatException)
            {

            }
            return res;
        }

        /// <summary>
        /// NIE
        /// </summary>
        /// <param name="nie">Nie.</param>
        public static bool NIECorrecto(string nie)
        {
            var res = false;
            try
            {
                if (nie.Length == 9)
                {
                    // A leading X, Y or Z becomes 0, 1 or 2 ahead of the seven digits. Any other
                    // first character throws a FormatException, caught below, so the result is
                    // false. For "X1234567L", 1234567 % 23 = 19, and index 19 is 'L'.
                    var primeraLetra = '0';
                    switch (nie[0])
                    {
                        case 'X':
                            primeraLetra = '0';
                            break;

                        case 'Y':
                            primeraLetra = '1';
                            break;

                        case 'Z':
                            primeraLetra = '2';
                            break;

                        default:
                            throw new FormatException();

                    }
                    var number = int.Parse(primeraLetra + nie.Substring(1, 7));
                    int module = number % 23;
                    if (nie[8] == ObtenerLetraDni(module)) res = true;
                }
            }
            catch (FormatException)
            {

            }
            return res;
        }

        /// <summary>
        /// CNP
        /// </summary>
        /// <param name="cnp">Cnp.</param>
        public static bool CNPCorrecto(string cnp)
        {
            var res = false;
            try
            {
                if (cnp.Length == 13)
                {
                    // Each of the first twelve digits is multiplied by the digit at the same
                    // position in this string.
                    var multiplicador = "279146358279";
                    var sum = 0;

                    for (int i = 0; i < 12; i++)
                    {
                        var factor = int.Parse(cnp[i].ToString()) * int.Parse(multiplicador[i].ToString());
                        sum += factor;
                    }
                    // The weighted sum modulo 11 is the control digit, except that 10 becomes 1.
                    // It must equal the thirteenth digit.
                    var control = sum % 11;
                    if (control == 10) control = 1;

                    res = (control == int.Parse(cnp[12].ToString()));
                }
            }
            catch (FormatException)
            {

            }
            return res;
        }

        /// <summary>
        /// CUI
        /// </summary>
        /// <param name="cui">Cui.</param>
        public static bool CUICorrecto(string cui)
        {
            // Only the length is checked.
            return cui.Length == 9;
        }

        public static string ObtenerIconoBandera(string pais)
        {
            // Upper-cases each character, shifts its code by 127397 and joins the resulting code
            // points; 'E' (69) becomes 127466.
            return string.Concat((pais).ToUpper().Select(x => Char.ConvertFromUtf32(x + 127397)));
        }

        #region private methods

        private static int SumarDigitos(int num)
        {
            // Sums the decimal digits, so 16 gives 1 + 6 = 7. It receives doubled CIF digits,
            // which are at most 18.
            var stringNum = num.ToString();
            var sum = 0;
            for (int i = 0; i < stringNum.Length; i++)
            {
                sum += int.Parse(stringNum[i].ToString());
            }
            return sum;
        }

        private static bool ValidarLetraNif(int num, char primera, char ultima)
        {
            // The control digit indexes this string, so 0 gives 'J' and 1 gives 'A'. First letters
            // K, P, Q or S require the letter form; A, B or E require the digit form; any other
            // first letter accepts either.
            var letra = "JABCDEFGHI"[num];
            if (primera == 'K' || primera == 'P' || primera == 'Q' || primera == 'S')
            {
                return letra == ultima;
            }
            else if (primera == 'A' || primera == 'B' || primera == 'E' || primera == 'S')
            {
                return num.ToString()[0] == ultima;
            }
            else
            {
                return letra == ultima || num.ToString()[0] == ultima;
            }
        }

        private static char ObtenerLetraDni(int num)
        {
            // The remainder by 23 of a non-negative number lies in 0 to 22, one index for each
            // letter of this 23-character table.
            return "TRWAGMYFPDXBNJZSQVHLCKE"[num];
        }

        #endregion
    }
}
