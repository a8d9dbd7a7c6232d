using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using ZXing;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Clase custodia de matricula
    /// </summary>
    public class Matricula
    {
        #region atributos
        /// <summary>
        /// Backing field so that every assignment to CodigoQR also rebuilds QRView.
        /// </summary>
        private string codigoQr;
        #endregion

        #region propiedades
        /// <summary>
        /// Id de la matricula
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long Id { set; get; }
        /// <summary>
        /// Numero de matricula
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string NumeroMatricula { set; get; }
        /// <summary>
        /// Nombre del descuento que se le realiza cuando entra en un parking adherido
        /// </summary>
        [JsonProperty(PropertyName = "ClientDiscountName")]
        public string NombreDescuento { set; get; }
        /// <summary>
        /// Nombre formateado del descuento
        /// </summary>
        public string NombreDescuentoFormato
        {
            get
            {
                // Without a discount name a fixed "no rate" text is shown instead of an empty
                // label.
                return string.IsNullOrEmpty(NombreDescuento) ? Language.MenuMatriculas_SinTarifa : Language.MenuMatriculas_TarifaVarios + ": " + NombreDescuento;
            }
        }

        /// <summary>
        /// Only the stored card digits are shown after a masked prefix; with no card the prefix
        /// appears alone.
        /// </summary>
        public string NumeroTarjeta => $"**** **** **** {Tarjeta}";

        /// <summary>
        /// El código QR que tiene la matrícula
        /// </summary>
        [JsonProperty(PropertyName = "QR")]
        public string CodigoQR
        {
            // Setting the code always creates a new QR view, including when JSON deserialization
            // sets it, so QRView follows the last value set.
            set
            {
                codigoQr = value;
                QRView = GenerateQR(codigoQr);
            }
            get
            {
                return codigoQr;
            }
        }
        /// <summary>
        /// El número de la tarjeta asignada, vacío si no la hay
        /// </summary>
        public string Tarjeta { set; get; }
        /// <summary>
        /// Identificador de la tarjeta asignada, -1 si no hay ninguna
        /// </summary>
        [JsonProperty(PropertyName = "ClientsCardId")]
        public long IdTarjeta { set; get; }
        /// <summary>
        /// Si la matricula pertenece a un suplemento comprado
        /// </summary>
        public bool Comprada { set; get; }
        /// <summary>
        /// Si se solicita asignar a una tarjeta nueva en la validación por código de matrícula
        /// </summary>
        public bool AsignarANuevaTarjeta { set; get; }
        /// <summary>
        /// Si esta matricula esta incluida en contrato o no
        /// </summary>
        public bool NoSuplemento => !Comprada;

        /// <summary>
        /// Only settable through CodigoQR, keeping the image and the code in step.
        /// </summary>
        public ZXingBarcodeImageView QRView { private set; get; }

        /// <summary>
        /// These associated entity fields come from the server; the constructor fills them with
        /// defaults when built locally.
        /// </summary>
        [JsonProperty(PropertyName = "AssociatedEntityMember")]
        public bool MiembroEntidadAsociada { get; set; }

        [JsonProperty(PropertyName = "AssociatedEntityId")]
        public int EntidadAsociadaId { get; set; }

        [JsonProperty(PropertyName = "AssociatedEntityMemberId")]
        public string MiembroEntidadAsociadaId { get; set; } = "";

        [JsonProperty(PropertyName = "AssociatedEntityMemberStatusId")]
        public EEstadoMiembroEntidadAsociada EstadoMiembroEntidadAsociada { get; set; }
        #endregion

       

        #region funciones
        /// <summary>
        /// Constructor que crea una instancia con el número de la matrícula
        /// </summary>
        /// <param name="numeroMatricula">Número de la matrícula</param>
        public Matricula(string numeroMatricula = "", string codigoQR = "", string tarjeta = "", long idTarjeta = -1, long id = -1, bool miembroEntidadAsociada = false, int entidadAsociadaId = 0, string miembroEntidadAsociadaId = "", EEstadoMiembroEntidadAsociada miembroEntidadAsociadaStatus = EEstadoMiembroEntidadAsociada.NoVerificado)
        {
            Id = id;
            NumeroMatricula = numeroMatricula;
            // Only an empty string falls back to the plate number; null is kept as given and
            // passed on to the QR view.
            CodigoQR = codigoQR != "" ? codigoQR : numeroMatricula;
            Tarjeta = tarjeta;
            // -1 means no card is assigned, matching the default of the parameter.
            IdTarjeta = idTarjeta;
            MiembroEntidadAsociada = miembroEntidadAsociada;
            MiembroEntidadAsociadaId = miembroEntidadAsociadaId;
            EntidadAsociadaId = entidadAsociadaId;
            EstadoMiembroEntidadAsociada = miembroEntidadAsociadaStatus;
        }

        /// <summary>
        /// Metodo para generar el QR con el código del suplemento asociado
        /// </summary>
        private ZXingBarcodeImageView GenerateQR(string codeValue)
        {
            // The encoded bitmap is 200 by 200 while the view asks for 400 by 400, so the image is
            // scaled up on screen.
            return new ZXingBarcodeImageView
            {
                BarcodeFormat = BarcodeFormat.QR_CODE,
                BarcodeOptions = new QrCodeEncodingOptions
                {
                    Height = Constantes.Height200,
                    Width = Constantes.Height200
                },
                BarcodeValue = codeValue,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = Constantes.Height400,
                HeightRequest = Constantes.Height400
            };
        }
        /// <summary>
        /// Lists and pickers show the plate number.
        /// </summary>
        public override string ToString()
        {
            return NumeroMatricula;
        }

        #endregion
    }
}
