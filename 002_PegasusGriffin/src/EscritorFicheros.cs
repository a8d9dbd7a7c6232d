using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Lays out a plain text as labels. A line starting with "[n]" (n = 1 or 2) is a heading of
    /// level n; any other non-empty line is a paragraph.
    /// </summary>
    public class EscritorFicheros
    {
        private readonly string nombreRecurso;

        public EscritorFicheros()
        {
        }

        /// <summary>
        /// nombreRecurso is the file name of a text embedded beside the type later given to
        /// FormatearArchivo, e.g. "FAQEN.txt".
        /// </summary>
        public EscritorFicheros(string nombreRecurso)
        {
            this.nombreRecurso = nombreRecurso;
        }

        /// <summary>
        /// Reads the embedded resource "{namespace of tipo}.{nombreRecurso}". Throws when there is
        /// no such resource, so the caller can fall back to another file.
        /// </summary>
        public StackLayout FormatearArchivo(Type tipo)
        {
            Assembly ensamblado = tipo.GetTypeInfo().Assembly;
            Stream flujo = ensamblado.GetManifestResourceStream(tipo.Namespace + "." + nombreRecurso);
            if (flujo == null)
                throw new FileNotFoundException(nombreRecurso);

            using (StreamReader lector = new StreamReader(flujo))
            {
                return FormatearTexto(lector.ReadToEnd());
            }
        }

        public StackLayout FormatearTexto(string texto)
        {
            StackLayout layout = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["FormFondo"],
                Padding = Constantes.M_all_20_0_20_20,
                Spacing = 0
            };

            foreach (string linea in (texto ?? string.Empty).Replace("\r", "").Split('\n'))
            {
                if (string.IsNullOrWhiteSpace(linea))
                    continue;

                int nivel = NivelTitulo(linea);
                if (nivel > 0)
                {
                    layout.Children.Add(new Label
                    {
                        Text = linea.Substring(3).Trim(),
                        Style = (Style)Application.Current.Resources["FormLabelStyle"],
                        FontSize = nivel == 1 ? Constantes.Size16 : Constantes.Size14,
                        FontAttributes = FontAttributes.Bold,
                        Margin = Constantes.M_xy_0_10
                    });
                }
                else
                {
                    // Paragraphs are size 10; MostrarFicheroPopup finds them by that size.
                    layout.Children.Add(new Label
                    {
                        Text = linea.Trim(),
                        Style = (Style)Application.Current.Resources["FormTextStyle"],
                        FontSize = Constantes.Size10,
                        Margin = Constantes.M_xy_0_4
                    });
                }
            }
            return layout;
        }

        /// <summary>
        /// 1 or 2 for a "[1]" or "[2]" marker at the start of the line, 0 otherwise.
        /// </summary>
        private static int NivelTitulo(string linea)
        {
            if (linea.Length >= 3 && linea[0] == '[' && linea[2] == ']' && linea[1] >= '1' && linea[1] <= '2')
                return linea[1] - '0';
            return 0;
        }
    }
}
