// Stands in for the phone's screen and touch: prints the page on top after each command and reads
// the person's commands from standard input (see Telefono.Ejecutar; "help" lists them).
using System;

namespace Movil
{
    public static class Program
    {
        const string Ayuda =
            "commands: tap NAME | type NAME TEXT | pick NAME ITEM | row [LIST] N | scroll [LIST] | back | answer TEXT |\n" +
            "          scan TEXT | push key=value ... (push token=T: new push token) | show | quit\n" +
            "          NAME is an x:Name, a field name or the visible text; \"quotes\" keep spaces; NAME#N the N-th so named; tap outside closes a popup;\n" +
            "          tap link:TEXT (check:, button:, switch:) taps only that kind";

        public static int Main()
        {
            var ajustes = AjustesTelefono.DelEntorno();
            Console.WriteLine($"device: server {ajustes.ApiUrl}, data {ajustes.CarpetaDatos ?? "(default)"}, GPS {ajustes.Posicion ?? "(no fix)"}");
            using (var telefono = Telefono.Encender(ajustes))
            {
                Console.Write(telefono.Mostrar());
                string linea;
                // The loop ends once the back key has finished the activity or input runs out,
                // where a phone would go on to its home screen.
                while (!telefono.Cerrada && (linea = Console.ReadLine()) != null)
                {
                    linea = linea.Trim();
                    if (linea.Length == 0)
                        continue;
                    if (linea == "help")
                    {
                        Console.WriteLine(Ayuda);
                        continue;
                    }
                    if (linea == "quit")
                        break;
                    Console.WriteLine("> " + linea);
                    var error = telefono.Ejecutar(linea);
                    if (error != null)
                        Console.WriteLine("! " + error);
                    Console.Write(telefono.Mostrar());
                }
            }
            return 0;
        }
    }
}
