/*
 * Stores strings and booleans under string keys in Application.Current.Properties. Booleans are
 * kept as the strings "true" and "false". Writes, removals and clears change only the in-memory
 * dictionary until GuardarCambios awaits SavePropertiesAsync. Every method needs
 * Application.Current to be set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public static class VariablesPersistentes
    {
        #region string
        /// <summary>
        /// A missing key gives an empty string, while a stored value that is not a string gives
        /// null because of the as cast.
        /// </summary>
        public static string LeerString(string variable)
        {
            if (Application.Current.Properties.ContainsKey(variable))
                return Application.Current.Properties[variable] as string;

            return string.Empty;
        }

        /// <summary>
        /// Overwrites an existing key or adds a new one, so repeated writes never throw on a
        /// duplicate key.
        /// </summary>
        public static void EscribirString(string variable, string valor)
        {
            if (Application.Current.Properties.ContainsKey(variable))
                Application.Current.Properties[variable] = valor;
            else
                Application.Current.Properties.Add(variable, valor);
        }

        /// <summary>
        /// Returns true only if the key existed and was removed, and false when there was nothing
        /// to delete.
        /// </summary>
        public static bool EliminarVariable(string variable)
        {
            if (Application.Current.Properties.ContainsKey(variable))
            {
                Application.Current.Properties.Remove(variable);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes every key in Properties, including keys written by other code.
        /// </summary>
        public static void LimpiarVariables()
        {
            Application.Current.Properties.Clear();
        }
        
        #endregion

        #region bool
        public static bool LeerBooleano(string variable)
        {
            // Only the exact lowercase "true" reads as true. "True", any other text, an empty
            // value or a missing key all give false.
            string valor = LeerString(variable);
            if (!string.IsNullOrEmpty(valor))
            {
                if (valor.Equals("true"))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public static void EscribirBooleano(string variable, bool valor)
        {
            // Writes the lowercase spelling that LeerBooleano compares against.
            if (valor)
                EscribirString(variable, "true");
            else
                EscribirString(variable, "false");
        }
        #endregion

        /// <summary>
        /// Comprobra la existencia de una variable de local settings
        /// </summary>
        public static bool Existe(string variable) => Application.Current.Properties.ContainsKey(variable);



        /// <summary>
        /// Guarda todos los cambios en las propietis
        /// </summary>
        public async static Task GuardarCambios()
        {
            // Without this call, changes made through this class stay only in memory.
            await Application.Current.SavePropertiesAsync();
        }
    }
}
