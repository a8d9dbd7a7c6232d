using System.Threading.Tasks;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Shows the details and services of a car park the map page already loaded; nothing is asked
    /// of the server.
    /// </summary>
    class CaracteristicasViewModel : BaseViewModel
    {
        public Aparcamiento Aparcamiento { get; set; }

        public string Descripcion => Aparcamiento.Descripcion;
        public string Direccion => Aparcamiento.Direccion;
        public string Contacto => Aparcamiento.Contacto;
        public string Tarifa => Aparcamiento.Tarifa;
        public string Galibo => Aparcamiento.Galibo;
        public int PlazasCoche => Aparcamiento.PlazasCoche;
        public int PlazasMoto => Aparcamiento.PlazasMoto;
        public int PlazasCocheElectrico => Aparcamiento.PlazasCocheElectrico;
        public int PlazasCocheDiscapacitados => Aparcamiento.PlazasCocheDiscapacitados;

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }
    }
}
