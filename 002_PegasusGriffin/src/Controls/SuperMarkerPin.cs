/*
 * Draws a map pin as PNG bytes with SkiaSharp. The pin is a filled, outlined box with a pointer
 * tip below it and a square holding a "P" at its left; when RecievesFreeSpaces is set, the
 * FreeSpaces count is drawn to the right of the square. GetImage reads these properties and sizes
 * every shape from a few pixel constants. It paints the layers in order onto one surface and
 * encodes a snapshot of it. Colours and the font family come from Application.Current.Resources,
 * so those resources must be loaded before the call.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Pegasus.Griffin.Controls
{
    public class SuperMarkerPin : Pin
    {
        /// <summary>
        /// Drawn as text when RecievesFreeSpaces is true, and it also picks the box colour: 10 or
        /// more uses MenuVerde, anything below 10 (negatives included) uses MenuAmarillo.
        /// </summary>
        public int FreeSpaces { get; set; }

        public int MaxSpaces { get; set; }

        /// <summary>
        /// Widens the box from a square to 160 pixels so the count fits beside the "P".
        /// </summary>
        public bool RecievesFreeSpaces { get; set; }

        /// <summary>
        /// Every call redraws from the current property values, so a changed FreeSpaces shows on
        /// the next call.
        /// </summary>
        public byte[] GetImage()
        {
            int height, fontSize, rodaltura, anchoRectangulo;
            int altoPuntero, anchoPuntero;
            int separacion, strokeEsquinas;

            height = 80; // Alto del rectangulo.
            fontSize = 50; // Tamaño de los textos.
            rodaltura = 15; // Altura del triangulo (parte inferior).
            // Without the count the width is 80 - 15 = 65, equal to ladoCuadrado, so the "P"
            // square spans the whole box.
            anchoRectangulo = RecievesFreeSpaces ? 160 : height - rodaltura; // El ancho depende de si se muestran las plazas libres. Si no, se hace cuadrado
            separacion = 8; // Cantidad de espacio entre las paredes del exterior y el interior
            strokeEsquinas = 9; //Stroke para hacer las esquinas redondeadas
            // On iOS the sizes are divided by three with integer division: 80 becomes 26, 15
            // becomes 5, 160 becomes 53 and 65 becomes 21, while separacion is set to 3 directly.
            if (Device.RuntimePlatform == Device.iOS)
            {
                height = height / 3;
                fontSize = fontSize / 3;
                rodaltura = rodaltura / 3;
                anchoRectangulo = anchoRectangulo / 3;
                separacion = 3;
                strokeEsquinas = strokeEsquinas / 3;
            }

            // The surface is created from the bitmap's info, so it gets the same size and colour
            // type: 160 x 95 elsewhere, or 53 x 31 on iOS. All drawing goes to the surface's
            // canvas.
            using var bitmap = new SKBitmap(anchoRectangulo, height + rodaltura, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using var surface = SKSurface.Create(bitmap.Info);
            SKCanvas canvas = surface.Canvas;
            // Clearing to transparent with premultiplied alpha leaves everything outside the
            // shapes see-through.
            canvas.Clear();
            var paintPerfiles = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = FreeSpaces >= 10 ? ((Color)Application.Current.Resources["MenuVerde"]).ToSKColor() : ((Color)Application.Current.Resources["MenuAmarillo"]).ToSKColor(), // Color de los perfiles
                StrokeWidth = 20,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };
            using (var paint = paintPerfiles)
            {
                // The corners are cut diagonally by separacion pixels, and the pointer is
                // rodaltura wide at its base. With width 160 the pointer spans x 73 to 87 (80 - 7
                // and 80 + 7) and reaches its tip at (80, 80).
                var path = new SKPath();
                path.MoveTo(0, separacion);
                path.LineTo(0, height - rodaltura - separacion);
                path.LineTo(separacion, height - rodaltura);
                path.LineTo(anchoRectangulo / 2 - rodaltura / 2, height - rodaltura); //Centro izquierda;
                path.LineTo(anchoRectangulo / 2, height); //Punta.
                path.LineTo(anchoRectangulo / 2 + rodaltura / 2, height - rodaltura); //Centro derecha;
                path.LineTo(anchoRectangulo - separacion, height - rodaltura); //inicio esquina inferior derecha.
                path.LineTo(anchoRectangulo, height - rodaltura - separacion); //Lateral
                path.LineTo(anchoRectangulo, separacion); //inicio esquina superior derecha
                path.LineTo(anchoRectangulo - separacion, 0); //Arriba
                path.LineTo(separacion, 0); //inicio esquina superior izquierda
                path.LineTo(0, separacion); //Fin esquina superior izquierda
                path.Close();
                canvas.DrawPath(path, paint);
            }

            // The same outline is stroked 2 pixels wide after the fill, so the border sits on top
            // of it. Any change to the shape above must be repeated here.
            var paintPerfiles2 = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = ((Color)Application.Current.Resources["FormTexto2"]).ToSKColor(), // Color de los perfiles
                StrokeWidth = 2,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };
            using (var paint = paintPerfiles2)
            {
                var path = new SKPath();
                path.MoveTo(0, separacion);
                path.LineTo(0, height - rodaltura - separacion);
                path.LineTo(separacion, height - rodaltura);
                path.LineTo(anchoRectangulo / 2 - rodaltura / 2, height - rodaltura); //Centro izquierda.
                path.LineTo(anchoRectangulo / 2, height);                             //Punta.
                path.LineTo(anchoRectangulo / 2 + rodaltura / 2, height - rodaltura); //Centro derecha.
                path.LineTo(anchoRectangulo - separacion, height - rodaltura); //inicio esquina inferior derecha.
                path.LineTo(anchoRectangulo, height - rodaltura - separacion); //Lateral
                path.LineTo(anchoRectangulo, separacion); //inicio esquina superior derecha.
                path.LineTo(anchoRectangulo - separacion, 0); //Arriba.
                path.LineTo(separacion, 0); //inicio esquina superior izquierda.
                path.LineTo(0, separacion); //Fin esquina superior izquierda.
                path.Close();
                canvas.DrawPath(path, paint);
            }

            // The left part of the box above the pointer is square: 80 - 15 = 65 pixels, or 21 on
            // iOS.
            var ladoCuadrado = height - rodaltura;

            var paint2 = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ((Color)Application.Current.Resources["MenuFondo"]).ToSKColor(), // Color de los perfiles
                StrokeWidth = 10,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };
            using (var paint = paint2)
            {
                var path = new SKPath();
                // This square is inset by strokeEsquinas on every side of the ladoCuadrado x ladoCuadrado area
                // at the left, so the outer colour shows around it.
                path.MoveTo(strokeEsquinas, strokeEsquinas);
                path.LineTo(strokeEsquinas, ladoCuadrado - strokeEsquinas);
                path.LineTo(ladoCuadrado - strokeEsquinas, ladoCuadrado - strokeEsquinas);
                path.LineTo(ladoCuadrado - strokeEsquinas, strokeEsquinas);
                path.LineTo(strokeEsquinas, strokeEsquinas);
                path.Close();
                canvas.DrawPath(path, paint);
            }
            var paint3 = new SKPaint();
            paint3.Color = ((Color)Application.Current.Resources["MenuTexto"]).ToSKColor();
            paint3.TextSize = fontSize;
            // The TextFont resource is stored as OnPlatform<string>, and casting it to string
            // takes the value for the current platform.
            paint3.Typeface = SKTypeface.FromFamilyName((string)(OnPlatform<string>)Application.Current.Resources["TextFont"], SKFontStyle.Bold);
            paint3.FakeBoldText = true;
            using (var paint = paint3)
            {
                SKRect size = new SKRect();
                // MeasureText fills size with the glyph bounds relative to the baseline origin, so
                // MidY is negative for text above the baseline.
                paint.MeasureText("P", ref size);

                // Subtracting the bounds' midpoint from the square's centre centres the glyph
                // itself. With ladoCuadrado 65, integer division gives 32, so the origin is (32 -
                // MidX, 32 - MidY).
                float xText = ladoCuadrado / 2 - size.MidX;
                float yText = ladoCuadrado / 2 - size.MidY;


                canvas.DrawText("P", xText, yText, paint);
            }

            string text = FreeSpaces.ToString();

            // The count is drawn in MenuFondo, the square's colour, over the box colour.
            if (RecievesFreeSpaces)
            {
                var paint4 = new SKPaint();
                paint4.Color = ((Color)Application.Current.Resources["MenuFondo"]).ToSKColor();
                paint4.TextSize = fontSize;
                paint4.Typeface = SKTypeface.FromFamilyName((string)(OnPlatform<string>)Application.Current.Resources["TextFont"], SKFontStyle.Bold);
                using (var paint = paint4)
                {
                    SKRect size = new SKRect();
                    paint.MeasureText(text, ref size);

                    // Centres the count in the strip right of the square: (160 - 65) / 2 + 65 = 47
                    // + 65 = 112, so the text bounds centre on x 112.
                    float xText = (anchoRectangulo - ladoCuadrado) / 2 - size.MidX + ladoCuadrado;
                    float yText = (height - rodaltura) / 2 - size.MidY;


                    canvas.DrawText(text, xText, yText, paint);
                }
            }
            // The snapshot must come after all drawing. Encode with no arguments produces PNG
            // data.
            using (var image = surface.Snapshot())
            using (var data = image.Encode())
            {
                return data.ToArray();
            }
        }
    }
}
