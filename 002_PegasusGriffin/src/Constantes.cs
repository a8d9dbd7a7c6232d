/*
 * Provides static sizing and resource constants for the whole app. A single Scale factor, set by
 * SetScale from the screen size relative to a 411×683 reference, multiplies every SizeN, HeightN
 * and margin Thickness, and Density further multiplies the border, the Android radius and the side
 * padding. All of these are getters recomputed on each read, so they track the current Scale,
 * while anything that stored an earlier value keeps the old number. The file also defines
 * languages, contract type codes, icon glyph strings and the two country records, and API_URL
 * resolves to the active country's connection string.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public static partial class Constantes
    {
        #region CARACTERISTICAS
        /// <summary>
        /// This is re-read from ModGlobal.PaisActual on every access rather than cached, so
        /// requests built after the current country changes use that country's connection string.
        /// </summary>
        public static string API_URL
        {
            get
            {
                return ModGlobal.PaisActual.ConnectionString;
            }
        }
        #endregion

        #region RECURSOS
        /// <summary>
        /// Static initializers in this file run in textual order, so these languages exist before
        /// Espana and Romania below receive them; moving them after those fields would give the
        /// countries a null language.
        /// </summary>
        public static readonly Idioma Espanol = new Idioma("Español", "es-ES");
        public static readonly Idioma English = new Idioma("English", "en-GB");
        public static readonly Idioma Romana = new Idioma("Română", "ro-RO");


        /// <summary>
        /// These family names are plain strings and differ from the IconFont and BrandsIconFont
        /// resource keys that App registers with the platform-specific font paths.
        /// </summary>
        public const string FontAwesomeFamily = "FontAwesome";
        public const string FontAwesomeBrandsFamily = "FontAwesomeBrands";
        public const int TipoContratoMultientrada = 1;
        public const int TipoContratoAbono = 2;

        /// <summary>
        /// The ICONO_ strings below are private-use Unicode code points that show as icons only in
        /// a label or button whose font family is an icon font; an ordinary text font gives them no
        /// meaningful glyph.
        /// </summary>
        public const string ICONO_CHECKED = "\uF14A";
        public const string ICONO_UNCHECKED = "\uF0C8";

        public const string ICONO_COMPRA = "\uF07A";
        public const string ICONO_TICKETS = "\uF3FF";
        public const string ICONO_ESTANCIA = "\uF017";
        public const string ICONO_APARCAMIENTO = "\uF540";
        public const string ICONO_VIP = "\uF2B5";
        public const string ICONO_GRUPO = "\uF0C0";
        public const string ICONO_QR = "\uF029";
        public const string ICONO_USUARIO = "\uF007";
        /// <summary>
        /// Same code point as ICONO_USUARIO, so both show the same icon.
        /// </summary>
        public const string ICONO_CUENTA = "\uF007";
        public const string ICONO_FACTURACION = "\uF570";
        /// <summary>
        /// Same code point as ICONO_FACTURACION.
        /// </summary>
        public const string ICONO_FACTURA = "\uF570";
        public const string ICONO_TARJETA = "\uF09D";
        public const string ICONO_MATRICULA = "\uF5DE";
        public const string ICONO_NOTIFICACION = "\uF0F3";
        public const string ICONO_CERRARSESION = "\uF2F5";
        /// <summary>
        /// Shares its code point with ICONO_TICKETS.
        /// </summary>
        public const string ICONO_VALE = "\uF3FF";
        public const string ICONO_CONTRATO = "\uF328";
        public const string ICONO_HISTORICO = "\uF15C";
        public const string ICONO_MAPA = "\uF5A0";
        public const string ICONO_BONO = "\uF073";
        public const string ICONO_MI_RESERVA = "\uF274";
        public const string ICONO_GRUPO_CREAR = "\uF234";
        public const string ICONO_MAS = "\uF067";
        public const string ICONO_COCHECITO = "\uF1B9";
        public const string ICONO_LUPA = "\uF689";
        public const string ICONO_INFORMACION = "\uF129";
        public const string ICONO_INTERROGANTE = "\uF128";
        public const string ICONO_IDIOMA = "\uF57C";
        public const string ICONO_EDITAR = "\uF303";
        public const string ICONO_VER = "\uF06E";
        public const string ICONO_REENVIAR = "\uF3E5";
        public const string ICONO_ELIMINAR = "\uF2ED";
        public const string ICONO_QUITAR = "\uF00D";
        public const string ICONO_BAJA = "\uF506";
        public const string ICONO_BUSCAR = "\uF002";
        public const string ICONO_FLECHA = "\uF060";
        public const string ICONO_SIGUIENTE = "\uF105";
        public const string ICONO_ENTRADA = "\uF101";
        public const string ICONO_ANTERIOR = "\uF104";
        public const string ICONO_VOLVER = "\uF2EA";
        public const string ICONO_SALIDA = "\uF100";
        public const string ICONO_OPCIONES = "\uF0C9";
        public const string ICONO_AJUSTES = "\uF013";
        public const string ICONO_BLOQUEADO = "\uF023";
        public const string ICONO_DESBLOQUEADO = "\uF09C";
        public const string ICONO_TELEFONO = "\uF095";
        public const string ICONO_CORREO = "\uF0E0";
        public const string ICONO_COCHE = "\uF5E4";
        public const string ICONO_MINUSVALIDOS = "\uF193";
        public const string ICONO_MOTO = "\uF21C";
        public const string ICONO_ELECTRICO = "\uF1E6";
        public const string ICONO_GALIBO = "\uF30C";
        /// <summary>
        /// Same code point as ICONO_APARCAMIENTO and ICONO_TICKET_PARQUIMETRO, so these three look
        /// identical.
        /// </summary>
        public const string ICONO_EXCLUIR_APARCAMIENTO = "\uF540";
        public const string ICONO_COMBO = "\uF0DD";
        public const string ICONO_DEVOLUCION = "\uF543";
        public const string ICONO_VISA = "\uF1F0";
        public const string ICONO_MASTERCARD = "\uF1F1";
        public const string ICONO_PAGAR_PARQUIMETROS = "\uF4BD";
        public const string ICONO_HISTORIAL_PARQUIMETROS = "\uF1DA";
        /// <summary>
        /// Same code point as ICONO_HISTORICO.
        /// </summary>
        public const string ICONO_DENUNCIA = "\uF15C";
        public const string ICONO_TICKET_PARQUIMETRO = "\uF540";
        public const string ICONO_BRILLO = "\uF185";
        /// <summary>
        /// Same code point as ICONO_CORREO.
        /// </summary>
        public const string ICONO_NOTIFICACION_PENDIENTE = "\uF0E0";
        public const string ICONO_NOTIFICACION_LEIDA = "\uF2B6";
        public const string ICONO_CIRCULO = "\uF111";
        /// <summary>
        /// The five glyphs are separated by ordinary spaces, so the string is nine characters long
        /// and the spaces take the width of a space in the label's font.
        /// </summary>
        public const string ICONO_VALORACION = "\uF005 \uF005 \uF005 \uF005 \uF005"; // Estrella x5
        public const string ICONO_CARGA = "\uF0E7";
        public const string ICONO_MIS_CARGAS = "\uF3FD";
        public const string ICONO_ESTUDIANTE_PENDIENTE = "\uF141";
        public const string ICONO_ESTUDIANTE_VERIFICADO = "\uF058";
        public const string ICONO_ESTUDIANTE_RECHAZADO = "\uF057";
        /// <summary>
        /// Unlike the entries above, these are plain ASCII letters, so they appear as icons only in
        /// a font that maps these letters to icon glyphs; in a text font they show as the letters
        /// themselves.
        /// </summary>
        public const string ICONO_PARQUIMETRO = "p";
        public const string ICONO_LOCALIZADOR = "l";
        public const string ICONO_QR_MATRICULA = "m";
        public const string ICONO_CARGADOR = "c";

        public const string IXREVO = "IconActionBar.png";
        #endregion

        /// <summary>
        /// These base sizes are in unscaled units that the conversion getters multiply by Scale
        /// and, for some, by Density. Padding and IosRadiusSize also back Size20, Height20, Size16
        /// and the 20-unit margins, so changing them changes those values too.
        /// </summary>
        public const Double BorderSize = 2.5;
        public const Double AndroidRadiusSize = 36;
        public const Double IosRadiusSize = 16;
        public const Double Padding = 20;

        /// <summary>
        /// Both start at 1, so every scaled value equals its base until they are changed; SetScale
        /// changes only Scale and never Density.
        /// </summary>
        public static Double Density = 1;
        public static Double Scale = 1;

        /// <summary>
        /// These hold the reference screen size, and SetScale overwrites them with the real size.
        /// The scale ratios still divide by the literals 411 and 683 rather than by these fields.
        /// </summary>
        public static Double ScreenWidth = 411;
        public static Double ScreenHeight = 683;

        #region CONVERSIONES

        /// <summary>
        /// This rounds to a whole pixel width. With Scale 1 and Density 2, 2.5 × 1 × 2 = 5. With
        /// Density 1, 2.5 rounds to 2, because Math.Round uses banker's rounding by default.
        /// </summary>
        public static int IntBorderSize
        {
            get { return (int)Math.Round(BorderSize * Scale * Density); }
        }

        /// <summary>
        /// This multiplies by both Scale and Density, for example 36 × 1 × 3 = 108, whereas the iOS
        /// radius below ignores Density.
        /// </summary>
        public static float AndroidFloatRadiusSize
        {
            get { return (float)Math.Round(AndroidRadiusSize * Scale * Density); }
        }

        /// <summary>
        /// This is scaled by Scale only: 16 × 1.5 = 24.
        /// </summary>
        public static float IosFloatRadiusSize
        {
            get { return (float)Math.Round(IosRadiusSize * Scale); }
        }

        /// <summary>
        /// Tops padding/margin
        /// </summary>
        public static int PaddingTops
        {
            // This grows with density toward the 20 base: Density 1 and Scale 1 give 20 − 20 = 0,
            // Density 2 gives 20 − 10 = 10, and Density 3 gives 20 − 6.67 ≈ 13.33, which rounds to
            // 13.
            get { return (int)Math.Round(Padding - Padding / Density / Scale); }
        }

        /// <summary>
        /// Sides padding/margin
        /// </summary>
        public static int PaddingSides
        {
            // Density 2 and Scale 1.5 give round(20 × 2 × 1.5) = 60.
            get { return (int)Math.Round(Padding * Density * Scale); }
        }

        /// <summary>
        /// 300 as Double (scaled)
        /// </summary>
        public static Double Size300
        {
            // Each SizeN getter returns N × Scale as an unrounded double, recomputed on every
            // read; with Scale 1.5, Size300 is 450.
            get { return 300 * Scale; }
        }
        public static Double Size250
        {
            get { return 250 * Scale; }
        }
        public static Double Size200
        {
            get { return 200 * Scale; }
        }
        public static Double Size160
        {
            get { return 160 * Scale; }
        }
        public static Double Size140
        {
            get { return 140 * Scale; }
        }
        public static Double Size120
        {
            get { return 120 * Scale; }
        }
        public static Double Size100
        {
            get { return 100 * Scale; }
        }
        public static Double Size80
        {
            get { return 80 * Scale; }
        }
        public static Double Size70
        {
            get { return 70 * Scale; }
        }
        public static Double Size60
        {
            get { return 60 * Scale; }
        }
        public static Double Size55
        {
            get { return 55 * Scale; }
        }
        public static Double Size50
        {
            get { return 50 * Scale; }
        }
        public static Double Size45
        {
            get { return 45 * Scale; }
        }
        public static Double Size40
        {
            get { return 40 * Scale; }
        }
        public static Double Size35
        {
            get { return 35 * Scale; }
        }
        public static Double Size30
        {
            get { return 30 * Scale; }
        }
        public static Double Size28
        {
            get { return 28 * Scale; }
        }
        public static Double Size24
        {
            get { return 24 * Scale; }
        }
        public static Double Size20
        {
            // This uses the Padding constant (20) as its base, so it follows any change to
            // Padding.
            get { return Padding * Scale; }
        }
        public static Double Size18
        {
            get { return 18 * Scale; }
        }
        public static Double Size16
        {
            // This is based on IosRadiusSize (16), so it moves with the iOS radius constant.
            get { return IosRadiusSize * Scale; }
        }
        public static Double Size14
        {
            get { return 14 * Scale; }
        }
        public static Double Size12
        {
            get { return 12 * Scale; }
        }
        public static Double Size11
        {
            get { return 11 * Scale; }
        }
        public static Double Size10
        {
            get { return 10 * Scale; }
        }
        public static Double Size9
        {
            get { return 9 * Scale; }
        }
        public static Double Size8
        {
            get { return 8 * Scale; }
        }
        public static Double Size6
        {
            get { return 6 * Scale; }
        }
        public static Double Size2
        {
            get { return 2 * Scale; }
        }
        /// <summary>
        /// Height1200 and Height800 return doubles, unlike the int HeightN getters that follow.
        /// </summary>
        public static Double Height1200
        {
            get { return 1200 * Scale; }
        }

        public static Double Height800
        {
            get { return 800 * Scale; }
        }

        /// <summary>
        /// 450 as int (scaled)
        /// </summary>
        public static int Height500
        {
            // The int HeightN getters truncate toward zero instead of rounding. With Scale 0.98,
            // 40 × 0.98 = 39.2 gives 39, and 45 × 0.98 = 44.1 gives 44.
            get { return (int)(450 * Scale); }
        }
        public static int Height400
        {
            get { return (int)(400 * Scale); }
        }
        public static int Height300
        {
            get { return (int)(300 * Scale); }
        }
        public static int Height200
        {
            get { return (int)(200 * Scale); }
        }
        public static int Height160
        {
            get { return (int)(160 * Scale); }
        }
        public static int Height100
        {
            get { return (int)(100 * Scale); }
        }
        public static int Height80
        {
            get { return (int)(80 * Scale); }
        }
        public static int Height70
        {
            get { return (int)(70 * Scale); }
        }
        public static int Height60
        {
            get { return (int)(60 * Scale); }
        }
        public static int Height50
        {
            get { return (int)(50 * Scale); }
        }
        public static int Height45
        {
            get { return (int)(45 * Scale); }
        }
        public static int Height40
        {
            get { return (int)(40 * Scale); }
        }
        public static int Height35
        {
            get { return (int)(35 * Scale); }
        }
        public static int Height20
        {
            // This is based on Padding, so changing Padding also changes this height.
            get { return (int)(Padding * Scale); }
        }
        public static int Height6
        {
            get { return (int)(6 * Scale); }
        }
        #endregion CONVERSIONES

        #region CONVERSIONES MARGENES
        /// <summary>
        /// Margin names list the sides in Thickness order (left, top, right, bottom), with min
        /// marking a negative value: M_all_10min_0_10_10min is (−10, 0, 10, −10) × Scale. Each
        /// getter builds a new Thickness on every read.
        /// </summary>
        public static Thickness M_all_0_0_0_0 => new Thickness(0, 0, 0, 0);
        public static Thickness M_all_20_0_20_20 => new Thickness(Padding * Scale, 0, Padding * Scale, Padding * Scale);
        public static Thickness M_all_20_20_20_10 => new Thickness(Padding * Scale, Padding * Scale, Padding * Scale, 10 * Scale);
        public static Thickness M_all_20_40_20_15 => new Thickness(Padding * Scale, 40 * Scale, Padding * Scale, 15 * Scale);
        public static Thickness M_all_10min_0_10_10min => new Thickness(-10 * Scale, 0, 10 * Scale, -10 * Scale);
        public static Thickness M_all_10min_0_10min_10min => new Thickness(-10 * Scale, 0, -10 * Scale, -10 * Scale);
        public static Thickness M_all_10_10min_10min_0 => new Thickness(10 * Scale, -10 * Scale, -10 * Scale, 0);
        public static Thickness M_all_1_1_1_20 => new Thickness(1 * Scale, 1 * Scale, 1 * Scale, Padding * Scale);
        public static Thickness M_all_1_0_0_0 => new Thickness(1 * Scale, 0, 0, 0);
        public static Thickness M_all_0_0_0_2 => new Thickness(0, 0, 0, 2 * Scale);
        public static Thickness M_all_0_10_0_20 => new Thickness(0, 10 * Scale, 0, Padding * Scale);
        public static Thickness M_all_0_10_0_30min => new Thickness(0, 10 * Scale, 0, -30 * Scale);
        public static Thickness M_all_35_10_0_10min => new Thickness(35 * Scale, 10 * Scale, 0, -10 * Scale);
        public static Thickness M_all_0_3_0_0 => new Thickness(0, 3 * Scale, 0, 0);
        public static Thickness M_all_0_10_0_0 => new Thickness(0, 10 * Scale, 0, 0);
        public static Thickness M_all_0_30_0_0 => new Thickness(0, 30 * Scale, 0, 0);
        public static Thickness M_all_0_0_30_0 => new Thickness(0, 0, 30 * Scale, 0);
        public static Thickness M_all_0_0_15_0 => new Thickness(0, 0, 15 * Scale, 0);
        public static Thickness M_all_0_40_0_0 => new Thickness(0, 40 * Scale, 0, 0);
        public static Thickness M_all_0_0_0_10 => new Thickness(0, 0, 0, 10 * Scale);
        public static Thickness M_all_0_0_0_5min => new Thickness(0, 0, 0, -5 * Scale);
        public static Thickness M_all_0_5min_0_0 => new Thickness(0, -5 * Scale, 0, 0);
        /// <summary>
        /// In this margin and the next, the right side is a fixed 5 that is not multiplied by
        /// Scale, so at Scale 2 this one is (−14, 0, 5, 0).
        /// </summary>
        public static Thickness M_all_7min_0_5_0 => new Thickness(-7 * Scale, 0, 5, 0);
        public static Thickness M_all_5min_0_5_0 => new Thickness(-5 * Scale, 0, 5, 0);
        public static Thickness M_all_0_2min_0_0 => new Thickness(0, -2 * Scale, 0, 0);
        public static Thickness M_all_0_1min_0_0 => new Thickness(0, -1 * Scale, 0, 0);
        public static Thickness M_all_15_45_15_15 => new Thickness(15 * Scale, 45 * Scale, 15 * Scale, 15 * Scale);
        public static Thickness M_all_45_0_0_0 => new Thickness(45 * Scale, 0, 0, 0);
        public static Thickness M_all_40_5_0_5 => new Thickness(40 * Scale, 5 * Scale, 0, 5 * Scale);
        public static Thickness M_all_40_2_2_2 => new Thickness(40 * Scale, 2 * Scale, 2 * Scale, 2 * Scale);
        public static Thickness M_all_2_2_40_2 => new Thickness(2 * Scale, 2 * Scale, 40 * Scale, 2 * Scale);
        public static Thickness M_all_10_30_10_5 => new Thickness(10 * Scale, 30 * Scale, 10 * Scale, 5 * Scale);
        public static Thickness M_all_10_15_10_0 => new Thickness(10 * Scale, 15 * Scale, 10 * Scale, 0);
        public static Thickness M_all_10_25_10_0 => new Thickness(10 * Scale, 25 * Scale, 10 * Scale, 0);
        public static Thickness M_all_15_5_0_0 => new Thickness(15 * Scale, 5 * Scale, 0, 0);
        public static Thickness M_all_10_5_0_0 => new Thickness(10 * Scale, 5 * Scale, 0, 0);
        public static Thickness M_all_10_5_0_5 => new Thickness(10 * Scale, 5 * Scale, 0, 5 * Scale);
        public static Thickness M_all_20_0_0_0 => new Thickness(Padding * Scale, 0, 0, 0);
        public static Thickness M_all_10_0_0_0 => new Thickness(10 * Scale, 0, 0, 0);
        public static Thickness M_all_5_0_0_0 => new Thickness(5 * Scale, 0, 0, 0);
        public static Thickness M_all_5_5_0_0 => new Thickness(5 * Scale, 5 * Scale, 0, 0);
        public static Thickness M_all_5_5_10_5 => new Thickness(5 * Scale, 5 * Scale, 10 * Scale, 5 * Scale);
        public static Thickness M_all_4_2_0_2 => new Thickness(4 * Scale, 2 * Scale, 0, 2 * Scale);
        public static Thickness M_all_5_0_5min_0 => new Thickness(5 * Scale, 0, -5 * Scale, 0);
        public static Thickness M_all_0_5_0_0 => new Thickness(0, 5 * Scale, 0, 0);
        public static Thickness M_all_0_5_5_0 => new Thickness(0, 5 * Scale, 5 * Scale, 0);
        public static Thickness M_all_0_5_20_5 => new Thickness(0, 5 * Scale, Padding * Scale, 5 * Scale);
        public static Thickness M_all_40_5_40_5 => new Thickness(40 * Scale, 5 * Scale, 40 * Scale, 5 * Scale);
        /// <summary>
        /// M_xy names use the two-value Thickness constructor, which puts the first value on left
        /// and right and the second on top and bottom; M_xy_50_5 at Scale 1 is (50, 5, 50, 5).
        /// </summary>
        public static Thickness M_xy_50_5 => new Thickness(50 * Scale, 5 * Scale);
        public static Thickness M_xy_40_5 => new Thickness(40 * Scale, 5 * Scale);
        public static Thickness M_xy_40_0 => new Thickness(40 * Scale, 0);
        public static Thickness M_xy_30_5 => new Thickness(30 * Scale, 5 * Scale);
        public static Thickness M_xy_30_0 => new Thickness(30 * Scale, 0);
        public static Thickness M_xy_20_5 => new Thickness(Padding * Scale, 5 * Scale);
        public static Thickness M_xy_25_5 => new Thickness(25 * Scale, 5 * Scale);
        public static Thickness M_xy_20_2 => new Thickness(Padding * Scale, 2 * Scale);
        public static Thickness M_xy_12_5 => new Thickness(12 * Scale, 5 * Scale);
        public static Thickness M_xy_10_5 => new Thickness(10 * Scale, 5 * Scale);
        public static Thickness M_xy_10_2 => new Thickness(10 * Scale, 2 * Scale);
        public static Thickness M_xy_10_10min => new Thickness(10 * Scale, -10 * Scale);
        public static Thickness M_xy_15_5 => new Thickness(15 * Scale, 5 * Scale);
        public static Thickness M_xy_15_3 => new Thickness(15 * Scale, 3 * Scale);
        public static Thickness M_xy_15_0 => new Thickness(15 * Scale, 0);
        public static Thickness M_xy_0_12 => new Thickness(0, 12 * Scale);
        public static Thickness M_xy_0_5 => new Thickness(0, 5 * Scale);
        public static Thickness M_xy_0_4 => new Thickness(0, 4 * Scale);
        public static Thickness M_xy_0_3 => new Thickness(0, 3 * Scale);
        public static Thickness M_xy_0_2 => new Thickness(0, 2 * Scale);
        public static Thickness M_xy_0_1 => new Thickness(0, 1 * Scale);
        public static Thickness M_xy_0_10 => new Thickness(0, 10 * Scale);
        public static Thickness M_xy_5_2 => new Thickness(5 * Scale, 2 * Scale);
        public static Thickness M_xy_4_2 => new Thickness(4 * Scale, 2 * Scale);
        public static Thickness M_xy_5min_0 => new Thickness(-5 * Scale, 0);
        public static Thickness M_xy_5_0 => new Thickness(5 * Scale, 0);
        /// <summary>
        /// Single-value names apply the same scaled amount to all four sides; M_40min at Scale 1 is
        /// −40 on every side, which pulls the view outward.
        /// </summary>
        public static Thickness M_40min => new Thickness(-40 * Scale);
        public static Thickness M_30 => new Thickness(30 * Scale);
        public static Thickness M_20 => new Thickness(Padding * Scale);
        public static Thickness M_15 => new Thickness(15 * Scale);
        public static Thickness M_10min => new Thickness(-10 * Scale);
        public static Thickness M_10 => new Thickness(10 * Scale);
        public static Thickness M_5 => new Thickness(5 * Scale);
        public static Thickness M_3 => new Thickness(3 * Scale);
        public static Thickness M_2 => new Thickness(2 * Scale);
        public static Thickness M_1min => new Thickness(-1 * Scale);
        /// <summary>
        /// A left value of −100 × Scale lets the view extend far past its container's left edge.
        /// </summary>
        public static Thickness M_all_100min_2_5_2 => new Thickness(-100 * Scale, 2 * Scale, 5 * Scale, 2 * Scale);
        #endregion CONVERSIONES MARGENES

        #region ROMANIA
        /// <summary>
        /// Each country record is built once with the class's static fields. It receives one of the
        /// Idioma instances declared earlier in this file, and its last argument is a map Position
        /// given as latitude then longitude.
        /// </summary>
        public static readonly PaisEVTEREN Espana = new PaisEVTEREN("España", "EUR", "€", "€", Espanol, 724, "https://api-mobile-es.example/", "https://web-es.example/", "banderaEspana.png", 0.10m, false, new Xamarin.Forms.Maps.Position(40.41745, -3.703753));
        public static readonly PaisEVTEREN Romania = new PaisEVTEREN("România", "RON", "lei", "lei", Romana, 642, "https://api-mobile-ro.example/", "https://web-ro.example/", "banderaRomania.png", 0.50m, true, new Xamarin.Forms.Maps.Position(44.4379269, 26.024598));

        /// <summary>
        /// Configura el tamaño de partida y la escala
        /// </summary>
        public static void SetScale(int width, int height)
        {
            ScreenWidth = width;
            ScreenHeight = height;

            // The double literals force floating-point division of the int arguments, so 500 /
            // 411d ≈ 1.217 rather than the integer 1.
            Double scaleW = width / 411d;
            Double scaleH = height / 683d;

            // Scale is the mean of the width and height ratios, so aspect ratio is not preserved:
            // 822 × 1366 gives (2 + 2) / 2 = 2, while 411 × 1366 gives (1 + 2) / 2 = 1.5. Values
            // already copied from the getters, such as those in the App styles, keep their old
            // numbers after this call.
            Scale = ((scaleW + scaleH) / 2);
        }
        #endregion ROMANIA
    }
}
