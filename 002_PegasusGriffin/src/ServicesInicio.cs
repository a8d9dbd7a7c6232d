/*
 * Holds the JSON-mapped data objects for calendar days, service characteristics and purchase
 * history entries. Compra turns its numeric Tipo code, its three dates, its amount and its invoice
 * number into the labels, icon glyphs, styles and colors that a purchase list row shows. Labels
 * come from the localized Recursos.Language strings and are formatted through ModGlobal's current
 * language and country, and colors and styles are read from the application's resource dictionary.
 * Selecting a purchase raises a change notification for Fondo so that a bound row can repaint its
 * background.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// One day of a calendar: Newtonsoft maps CalendarId and CalendarDay onto IdCalendario and Dia.
    /// </summary>
    public class DiaCalendario
	{
		//calendarid
		[Newtonsoft.Json.JsonProperty(PropertyName = "CalendarId")]
		public int IdCalendario { get; set; }

		//calendarday
		[Newtonsoft.Json.JsonProperty(PropertyName = "CalendarDay")]
		public DateTime Dia { get; set; }

	}

	/// <summary>
	/// A named service characteristic, read from JSON by Id and Name.
	/// </summary>
	public class Caracteristica
	{
		[Newtonsoft.Json.JsonProperty(PropertyName = "CharacteristicId")]
		public int Id { get; set; }

		[Newtonsoft.Json.JsonProperty(PropertyName = "Name")]
		public string Nombre { get; set; }

        /// <summary>
        /// The image file name is built from Id, so Id 4 gives "service_4.png".
        /// </summary>
        public string Icono => string.Format("service_{0}.png", Id);

	}

    /// <summary>
    /// A single purchase record; most of the read-only properties below switch on Tipo, so one code
    /// decides the wording, date precision and icon together.
    /// </summary>
    public class Compra : System.ComponentModel.INotifyPropertyChanged
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "TypeId")]
        public int Tipo { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "PurchaseId")]
        public long Id { get; set; }
        /// <summary>
        /// Written only through the IsSelected setter, which keeps it false for invoiced purchases.
        /// </summary>
        private bool _isSelected;

        [Newtonsoft.Json.JsonProperty(PropertyName = "StartDate")]
        public DateTime FechaInicio { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "EndDate")]
        public DateTime FechaFinal { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "PurchaseDate")]
        public DateTime FechaPago { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "Amount")]
        public double Precio { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "ClientPlateNumber")]
        public string Matricula { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "InvoiceId")]
        public string NumeroFactura { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "TaxValue")]
        public decimal Impuesto { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Combining the value with !IsFactured means setting true on a purchase with a
            // NumeroFactura stores false. Only "Fondo" is raised, because the row's background is
            // the property that depends on selection.
            set { _isSelected = value && !IsFactured; OnPropertyChanged("Fondo"); }
        }

        public string Icono
        {
            get
            {
                // Tipo 4 and any unlisted code fall to default and give an empty glyph.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                        return "\uF017";
                    case 1: // Bono
                        return "\uF073";
                    case 2: // Abono
                        return "\uF328";
                    case 3: // Suplemento
                        return "\uF5DE";
                    case 5: // Parquimetro
                        return "p";
                    case 6: // Denuncia
                        return "\uF15C";
                    case 7: // Carga
                        return "\uF0E7";
                    default:
                        return "";
                }
            }
        }

        public Style IconoStyle
        {
            get
            {
                // Tipo 5's icon is the plain letter "p" rather than a glyph, so it gets its own
                // style resource; every other code uses the shared icon style.
                if (Tipo == 5)
                {
                    return (Style)Application.Current.Resources["FormIPKHIconStyle"];
                }
                return (Style)Application.Current.Resources["FormIconStyle"];
            }
        }

        public string NumeroMatricula
        {
            get
            {
                // Prefixes the plate number with the localized plate label, for example "label:
                // 1234ABC".
                return string.Format("{0}: {1}", Recursos.Language.Historico_Matricula, Matricula);
            }
        }

        public string TipoFormato
        {
            get
            {
                // Picks the localized type name, with codes outside 0–3 and 5–7 giving an empty
                // string.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                        return Recursos.Language.Historico_Transito;
                    case 1: // Bono
                        return Recursos.Language.Historico_Bono;
                    case 2: // Abono
                        return Recursos.Language.Historico_Abono;
                    case 3: // Suplemento
                        return Recursos.Language.Historico_Suplemento;
                    case 5: // Parquimetro
                        return Recursos.Language.Historico_Parquimetro;
                    case 6: // Denuncia
                        return Recursos.Language.Historico_Denuncia;
                    case 7: // Carga
                        return Recursos.Language.Historico_Carga;
                    default:
                        return "";
                }
            }
        }


        public string NombreFormato
        {
            get
            {
                // Codes 0, 5, 6 and 7 label Nombre with the parking caption, and 1, 2 and 3 use
                // the generic name caption.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                    case 5:
                    case 6:
                    case 7:
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Aparcamiento, Nombre);
                    case 1: // Bono
                    case 2: // Abono
                    case 3: // Suplemento
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Nombre, Nombre);
                    default:
                        return "";
                }
            }
        }

        public string EntradaFormato
        {
            get
            {
                // Date precision depends on the type. Codes 0 and 5 show the full date and time, 2
                // and 6 drop the seconds, and 1, 3 and 7 show only the date. Code 6 also uses the
                // "issued" caption instead of an entry or start caption.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                    case 5:
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Entrada, ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.Full));
                    case 2: // Abono
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Inicio, ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.FullWithoutSeconds));
                    case 1: // Bono
                    case 3: // Suplemento
                    case 7: // Carga
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Inicio, ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.DateOnly));
                    case 6:
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Emitida, ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.FullWithoutSeconds));
                    default:
                        return "";
                }
            }
        }

        public string SalidaFormato
        {
            get
            {
                // Mirrors EntradaFormato but reads FechaFinal, and code 6 has no end line, so it
                // returns an empty string.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                    case 5:
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Salida, ModGlobal.IdiomaActual.FormatearFecha(FechaFinal, DateTimeFormatOptions.Full));
                    case 2: // Abono
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Fin, ModGlobal.IdiomaActual.FormatearFecha(FechaFinal, DateTimeFormatOptions.FullWithoutSeconds));
                    case 1: // Bono
                    case 3: // Suplemento
                    case 7: // Carga
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Fin, ModGlobal.IdiomaActual.FormatearFecha(FechaFinal, DateTimeFormatOptions.DateOnly));
                    case 6: // Denuncia
                        return "";
                    default:
                        return "";
                }
            }
        }

        public string PagoFormato
        {
            get
            {
                // Reads FechaPago. Codes 0, 6 and 7 use the payment caption at full precision,
                // while 1, 2, 3 and 5 use the purchase caption without seconds.
                switch (Tipo)
                {
                    case 0: //Aparcamiento
                    case 6: // Denuncia
                    case 7: // Carga
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Pago, ModGlobal.IdiomaActual.FormatearFecha(FechaPago, DateTimeFormatOptions.Full));
                    case 1: // Bono
                    case 2: // Abono
                    case 3: // Suplemento
                    case 5: // Parquimetro
                        return string.Format("{0}: {1}", Recursos.Language.Historico_Compra, ModGlobal.IdiomaActual.FormatearFecha(FechaPago, DateTimeFormatOptions.FullWithoutSeconds));
                    default:
                        return "";
                }
            }
        }


        public string ImporteFormato
        {
            get
            {
                // The amount goes through the current country's amount formatter, so the currency
                // layout follows ModGlobal.PaisActual rather than this object.
                return string.Format("{0}: {1}", Recursos.Language.Historico_PrecioTotal, ModGlobal.PaisActual.FormatearImporte(Precio));
            }
        }

        public string FacturaFormato
        {
            get
            {
                // With no invoice number the caption is still produced, followed by empty text.
                return string.Format("{0}: {1}", Recursos.Language.Historico_Facturado, NumeroFactura);
            }
        }

        public bool IsFactured
        {
            get
            {
                // A purchase counts as invoiced when NumeroFactura is neither null nor empty, so
                // "" gives false and "A1" gives true.
                return !string.IsNullOrEmpty(NumeroFactura);
            }
        }

        public Color ColorActivacion
        {
            get
            {
                // Invoiced purchases are drawn with the grey menu color, and all others use the
                // normal form text color.
                if (IsFactured)
                {
                    return (Color)Application.Current.Resources["MenuGris"];
                }
                else
                {
                    return (Color)Application.Current.Resources["FormTexto1"];
                }
            }
        }

        public Color Fondo
        {
            get
            {
                // Invoiced state wins over selection. An invoiced purchase shows the deactivated
                // color even if _isSelected was set to true before NumeroFactura was filled in.
                if (IsFactured)
                {
                    return (Color)Application.Current.Resources["TicketDesactivado"];
                }
                else
                {
                    // Only reached for purchases that are not invoiced: the selected color if
                    // chosen, otherwise the list's default color.
                    if (IsSelected)
                    {
                        return (Color)Application.Current.Resources["Seleccionado"];
                    }
                    else
                    {
                        return (Color)Application.Current.Resources["FormLista"];
                    }
                }
            }
        }

        /// <summary>
        /// When called with no argument, CallerMemberName supplies the calling member's name.
        /// IsSelected instead passes "Fondo" explicitly so that the background binding refreshes.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Raised by OnPropertyChanged, and it stays null until a binding subscribes, which is why
        /// the invoke is null-conditional.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
