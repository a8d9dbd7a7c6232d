/*
 * End-to-end tests of the account screens, from signing up to deleting the account. Each test
 * powers on a phone from Escenario and drives it with tap, type, pick and answer commands. It
 * checks the alert texts along the way, then confirms the effect through the server API. Some
 * tests pass the phone's FilesDir to a later Encender, so a new start reuses the stored app data.
 * That is how a remembered e-mail and a kept or rejected session are checked.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: log in, register, recover, change the password, log out, delete the account,
    /// the main menu's session check.</summary>
    public class SesionTests
    {
        static void VerAlerta(Movil.Telefono telefono, string texto)
        {
            // EsperarQuieto comes before the screen is read, so the assertion sees an alert raised
            // by work still under way after the last command.
            telefono.EsperarQuieto();
            Assert.Contains(texto, telefono.Mostrar());
        }

        /// <summary>Past the card tutorial that a client without cards gets over the main menu.</summary>
        static void AlMenu(Movil.Telefono telefono)
        {
            // The tutorial is dismissed with MÁS TARDE, and only then is the main menu expected.
            telefono.EnPagina("Tutorial");
            telefono.Hacer("tap MÁS TARDE");
            telefono.EnPagina("MenuPrincipal");
        }

        [Fact]
        public void Registrarse_ConCadaCampo_VuelveAlAcceso_YElServidorGuardaLaFicha()
        {
            var email = Escenario.NuevoEmail();
            using var telefono = Escenario.Encender();
            // Every field is filled except the name, with a mismatched e-mail and password
            // confirmation. The checks then fire one per save, in order: name, e-mail, password.
            telefono.Hacer("tap España", "tap Acceder", "tap Regístrate",
                "type ApellidoEntry Gómez Pardo", "type NIFEntry 50123456K", "type \"Fecha de nacimiento\" 1985-04-12",
                "type TelefonoEntry 611222333", $"type MailEntry {email}", "type MailConfEntry otro@example.com",
                "type ContrasenaEntry Clave2024!", "type ContrasenaConfEntry Clave2024?",
                "pick PaisPicker España", "pick ProvinciaPicker Madrid", "pick PuebloPicker Getafe", "type CPEntry 28901",
                "tap He leído y acepto", "tap GuardarBtn");
            VerAlerta(telefono, "Introduce el nombre.");
            telefono.Hacer("answer Aceptar", "type NombreEntry Lucía", "tap GuardarBtn");
            VerAlerta(telefono, "Los correos electrónicos no coinciden.");
            telefono.Hacer("answer Aceptar", $"type MailConfEntry {email}", "tap GuardarBtn");
            VerAlerta(telefono, "Las contraseñas no coinciden.");
            telefono.Hacer("answer Aceptar", "type ContrasenaConfEntry Clave2024!", "tap GuardarBtn");
            VerAlerta(telefono, "Registro completado.");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("Identificacion");

            // The record is read with a token for the password chosen here, which also shows the
            // account took it.
            var ficha = Escenario.Llamar("GET", "ClientV2", token: Escenario.Token(email, "Clave2024!"))["Data"];
            // The birth date is formatted with "s" so the comparison is on date and time text.
            Assert.Equal(("Lucía", "Gómez Pardo", "28901", 28065, "1985-04-12T00:00:00"),
                ((string)ficha["Name"], (string)ficha["Surname"], (string)ficha["PostalCode"], (int)ficha["CityId"], ((System.DateTime)ficha["BirthDate"]).ToString("s")));
        }

        [Fact]
        public void Entrar_ConRecordarme_YCerrarSesion_ElCorreoQuedaYLaSesionNo()
        {
            var email = Escenario.RegistrarCliente();
            string datos;
            using (var telefono = Escenario.Encender())
            {
                // The files directory is kept so the next power-on starts on this phone's stored
                // data.
                datos = telefono.Actividad.FilesDir;
                // Recordarme is ticked, and a wrong password is tried before the right one.
                telefono.Hacer("tap España", "tap Acceder", "tap Recordarme", $"type CorreoEntry {email}", "type ContraEntry Otra1234!", "tap AccesoBtn");
                VerAlerta(telefono, "The e-mail or the password is not correct.");
                telefono.Hacer("answer Aceptar", $"type ContraEntry {Escenario.Contrasena}", "tap AccesoBtn");
                AlMenu(telefono);

                telefono.Hacer("tap icon:f0c9", "tap Cerrar sesión", "answer Sí");
                telefono.EnPagina("Principal");
            }
            // With the session closed the app opens on Principal, yet the login form still holds
            // the remembered e-mail.
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("Principal");
                telefono.Hacer("tap Acceder");
                Assert.Contains($"CorreoEntry \"Correo electrónico\" = \"{email}\"", telefono.Mostrar());
            }
        }

        [Fact]
        public void Entrar_ConDatosPorCompletar_AbreMisDatosDePrimeraVez_YAlGuardarElMenu()
        {
            // An account the car-park office opened with only a name and an e-mail (seed.json).
            using var telefono = Escenario.Encender();
            // This account has only part of its data, so login sends it to DatosCliente before the
            // menu.
            telefono.EntrarComo("marta.sanz@example.com", "Oficina2024");
            VerAlerta(telefono, "Revisa y completa tus datos para continuar.");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("DatosCliente");
            telefono.Hacer("type ApellidoEntry Sanz", "type NIFEntry 12345678Z", "type \"Fecha de nacimiento\" 1979-02-03",
                "type TelefonoEntry 600111222", "type MailConfEntry marta.sanz@example.com",
                "pick ProvinciaPicker Madrid", "pick PuebloPicker Madrid", "type CPEntry 28010", "tap He leído y acepto", "tap GuardarBtn");
            VerAlerta(telefono, "Datos actualizados correctamente.");
            telefono.Hacer("answer Aceptar");
            AlMenu(telefono);
            // The server stores the town picked on the form as CityId 28079.
            Assert.Equal(28079, (int)Escenario.Llamar("GET", "ClientV2", token: Escenario.Token("marta.sanz@example.com", "Oficina2024"))["Data"]["CityId"]);
        }

        [Fact]
        public void RecuperarContrasena_LaTemporalObligaACambiarla_YSoloLaNuevaEntra()
        {
            var email = Escenario.RegistrarCliente();
            using var telefono = Escenario.Encender();
            telefono.Hacer("tap España", "tap Acceder", "tap ¿Has olvidado la contraseña?", $"type CorreoEntry {email}", "tap EnviarBtn");
            VerAlerta(telefono, "Te hemos enviado un correo electrónico");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("Identificacion");

            string temporal;
            // The mail log is locked while it is read; the regex takes the temporary password from
            // the line sent to this address.
            lock (Escenario.Correo)
                temporal = Regex.Match(Escenario.Correo.ToString(), $@"\[e-mail to {Regex.Escape(email)}\] Your temporary password is (\S+)\.").Groups[1].Value;
            // Logging in with the temporary password lands on CambiarContrasena instead of the
            // menu.
            telefono.Hacer($"type CorreoEntry {email}", $"type ContraEntry {temporal}", "tap AccesoBtn");
            telefono.EnPagina("CambiarContrasena");
            // "corta" has five characters, under the eight-character minimum.
            telefono.Hacer("type \"Nueva contraseña\" corta", "type \"Repite la nueva contraseña\" corta", "tap Guardar");
            VerAlerta(telefono, "al menos 8 caracteres");
            telefono.Hacer("answer Aceptar", "type \"Nueva contraseña\" Nueva2025!", "type \"Repite la nueva contraseña\" Nueva2025!", "tap Guardar");
            VerAlerta(telefono, "Contraseña cambiada correctamente.");
            telefono.Hacer("answer Aceptar");
            AlMenu(telefono);

            // A token is requested with the new password, and then the temporary one must be
            // refused by the login endpoint.
            Escenario.Token(email, "Nueva2025!");
            Assert.False((bool)Escenario.Llamar("POST", "LoginV2/Authenticate", new { Login = email, Password = temporal, Platform = "AND" })["Success"]);
        }

        [Fact]
        public void CambiarContrasena_DesdeMisDatos_LaActualDebeSerCorrecta_YLaNuevaEsLaQueEntra()
        {
            var email = Escenario.RegistrarCliente();
            using var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            AlMenu(telefono);
            // The profile icon raises a dialog that must be accepted before MIS DATOS appears.
            telefono.Hacer("tap icon:f007", "answer Aceptar", "tap MIS DATOS", "tap Cambiar contraseña",
                "type OldPassEntry Mala1234!", "type \"Nueva contraseña\" Otra2026x", "type \"Repite la nueva contraseña\" Otra2026x", "tap Guardar");
            // A wrong current password is refused, and the app stays on DatosCliente.
            VerAlerta(telefono, "The current password is not correct.");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("DatosCliente");
            telefono.Hacer("tap Cambiar contraseña", $"type OldPassEntry {Escenario.Contrasena}",
                "type \"Nueva contraseña\" Otra2026x", "type \"Repite la nueva contraseña\" Otra2026x", "tap Guardar");
            VerAlerta(telefono, "Contraseña cambiada correctamente.");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("DatosCliente");

            // The new password must give a token, and the shared test password must no longer log
            // in.
            Escenario.Token(email, "Otra2026x");
            Assert.False((bool)Escenario.Llamar("POST", "LoginV2/Authenticate", new { Login = email, Password = Escenario.Contrasena, Platform = "AND" })["Success"]);
        }

        [Fact]
        public void DarseDeBaja_TrasDosConfirmaciones_ElServidorOlvidaAlCliente()
        {
            var email = Escenario.RegistrarCliente();
            using var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            AlMenu(telefono);
            // The first Sí leads to a second warning, and only its Sí deletes the account.
            telefono.Hacer("tap icon:f007", "answer Aceptar", "tap DARSE DE BAJA", "answer Sí");
            VerAlerta(telefono, "no se podrán recuperar");
            telefono.Hacer("answer Sí");
            VerAlerta(telefono, "Tu cuenta se ha dado de baja.");
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("Principal");

            // The deleted account gets the same message as a wrong password.
            telefono.Hacer("tap Acceder", $"type CorreoEntry {email}", $"type ContraEntry {Escenario.Contrasena}", "tap AccesoBtn");
            VerAlerta(telefono, "The e-mail or the password is not correct.");
        }

        [Fact]
        public void ComprobarSesion_ConSesionValidaAbreElMenu_YConUnTokenRechazadoVuelveAPrincipal()
        {
            var email = Escenario.RegistrarCliente();
            string datos;
            using (var telefono = Escenario.Encender())
            {
                datos = telefono.Actividad.FilesDir;
                telefono.EntrarComo(email);
                AlMenu(telefono);
            }
            // Restarting on the same data with a valid session skips login and reaches the menu.
            using (var telefono = Escenario.Encender(datos))
                AlMenu(telefono);

            // The account is deleted from another phone: the server drops every token of it.
            Escenario.Llamar("DELETE", "ClientV2/SignOut", token: Escenario.Token(email));
            // With the stored token refused, the start shows the expiry alert and falls back to
            // Principal.
            using (var telefono = Escenario.Encender(datos))
            {
                VerAlerta(telefono, "Tu sesión ha caducado.");
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("Principal");
            }
            // A further start goes straight to Principal with no alert, so the refused session was
            // not kept.
            using (var telefono = Escenario.Encender(datos))
                telefono.EnPagina("Principal");
        }
    }
}
