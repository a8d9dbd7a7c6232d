/*
 * Backs a form that edits an existing registration, here a matrícula: InicializarDatos loads the
 * available cards and associated entities and builds an EditarMatriculaRequest from
 * MatriculaActual, which must be set beforehand. The bound properties write into that request, and
 * turning off associated-entity membership clears the entity and member id. ActualizarMatricula
 * validates the request and the membership fields, then copies the membership flag into the
 * request and sends it.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    class EditarMatriculaViewModel : BaseViewModel
    {
        private EditarMatriculaRequest MatriculaRequest;

        /// <summary>
        /// Registration being edited; it must be assigned before InicializarDatos, which copies its
        /// values into the request.
        /// </summary>
        public Matricula MatriculaActual;

        public ObservableCollection<Tarjeta> Tarjetas;

        public ObservableCollection<Models.Entidades.EntidadAsociada> EntidadesAsociadas { get; set; }

        public String NumeroMatricula
        {
            get { return MatriculaRequest.NumeroMatricula; }
            set
            {
                MatriculaRequest.NumeroMatricula = value;
                OnPropertyChanged("NumeroMatricula");
            }
        }

        public long IdentificadorTarjeta
        {
            get { return MatriculaRequest.TarjetaId; }
            set
            {
                MatriculaRequest.TarjetaId = value;
                OnPropertyChanged("IdentificadorTarjeta");
            }
        }

        public String MiembroEntidadAsociada
        {
            get { return MatriculaRequest.MiembroEntidadAsociadaId; }
            set
            {
                MatriculaRequest.MiembroEntidadAsociadaId = value;
                OnPropertyChanged("MiembroEntidadAsociada");
            }
        }

        private int _entidadAsociada;

        /// <summary>
        /// Holds an entity id rather than a list index, as InicializarDatos assigns
        /// AssociatedEntityId to it; -1 is sent as 0, which ActualizarMatricula treats as no entity
        /// chosen.
        /// </summary>
        public int EntidadAsociada
        {
            get { return _entidadAsociada; }
            set {
                _entidadAsociada = value;
                if (value > -1)
                    MatriculaRequest.EntidadAsociadaId = value;
                else
                    MatriculaRequest.EntidadAsociadaId = 0;
                OnPropertyChanged("EntidadAsociada");
            }
        }

        private bool _esMiembroEntidadAsociada;

        public bool EsMiembroEntidadAsociada
        {
            get { return _esMiembroEntidadAsociada; }
            set {
                _esMiembroEntidadAsociada = value;
                // Switching membership off clears the entity and member id, and the three status
                // flags are notified because each depends on this value.
                if (!value)
                {
                    EntidadAsociada = -1;
                    MiembroEntidadAsociada = null;
                }
                OnPropertyChanged("EsMiembroEntidadAsociada");
                OnPropertyChanged("MiembroEntidadAsociadaPendiente");
                OnPropertyChanged("MiembroEntidadAsociadaVerificado");
                OnPropertyChanged("MiembroEntidadAsociadaRechazado");
            }
        }

        /// <summary>
        /// True only while membership is on and the request's member status matches; with
        /// membership off, all three status flags are false.
        /// </summary>
        public bool MiembroEntidadAsociadaPendiente
        {
            get { return EsMiembroEntidadAsociada && MatriculaRequest.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.NoVerificado; }
        }

        public bool MiembroEntidadAsociadaVerificado
        {
            get { return EsMiembroEntidadAsociada && MatriculaRequest.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.Verificado; }
        }

        public bool MiembroEntidadAsociadaRechazado
        {
            get { return EsMiembroEntidadAsociada && MatriculaRequest.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.Rechazado; }
        }

        private bool _aceptarTerminos;

        public bool AceptarTerminos
        {
            get { return _aceptarTerminos; }
            set { _aceptarTerminos = value;
                OnPropertyChanged("AceptarTerminos");
            }
        }


        public override async Task<ViewModelMessage> InicializarDatos()
        {
            var response = await ApiServices.ObtenerTarjetas();
            if (response.Success)
            {
                // The request is built only after the cards load; if the entity call then fails,
                // its error is returned and the request still exists.
                Tarjetas = new ObservableCollection<Tarjeta>(response.Data);

                MatriculaRequest = new EditarMatriculaRequest(MatriculaActual.NumeroMatricula, MatriculaActual.IdTarjeta, MatriculaActual.Id,
                    MatriculaActual.MiembroEntidadAsociada, MatriculaActual.EntidadAsociadaId, MatriculaActual.MiembroEntidadAsociadaId,
                    MatriculaActual.EstadoMiembroEntidadAsociada);

                SeleccionarTarjeta(MatriculaActual.IdTarjeta);

                var response2 = await ApiServices.ObtenerEntidadesAsociadas();

                if (response2.Success)
                {
                    EntidadesAsociadas = new ObservableCollection<Models.Entidades.EntidadAsociada>(response2.Data.OrderBy(x => x.Name));

                    // The stored entity is selected only when it is found among the loaded
                    // entities and the registration is marked as a member.
                    var entidad = EntidadesAsociadas.Where(x => x.AssociatedEntityId == MatriculaRequest.EntidadAsociadaId).FirstOrDefault();

                    if (entidad != null && MatriculaRequest.MiembroEntidadAsociada)
                    {
                        EntidadAsociada = entidad.AssociatedEntityId;
                        MatriculaRequest.EntidadAsociadaId = entidad.AssociatedEntityId;
                        SeleccionarEntidadAsociada(EntidadAsociada);
                    }

                    // Set last so its notifications fire with the entity already chosen; a false
                    // value also clears the entity and member id in the request.
                    EsMiembroEntidadAsociada = MatriculaRequest.MiembroEntidadAsociada;
                }

                return new ViewModelMessage(response2);
            }
            else
                return new ViewModelMessage(response);
        }

        /// <summary>
        /// Writes the card id into the request only when it matches a loaded card, otherwise the
        /// current id is kept.
        /// </summary>
        public void SeleccionarTarjeta(long id)
        {
            foreach (Tarjeta t in Tarjetas)
            {
                if (t.Id == id)
                {
                    MatriculaRequest.TarjetaId = id;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the entity id into the request only when a loaded entity has that id.
        /// </summary>
        public void SeleccionarEntidadAsociada(int id)
        {
            foreach (Models.Entidades.EntidadAsociada ea in EntidadesAsociadas)
            {
                if (ea.AssociatedEntityId == id)
                {
                    MatriculaRequest.EntidadAsociadaId = id;
                    break;
                }
            }
        }

        /// <summary>
        /// Método que realiza una petición a Griffin para actualizar la matrícula
        /// </summary>
        /// <returns> Devuelve el Response con el que se informará a la vista </returns>
        public async Task<ViewModelMessage> ActualizarMatricula()
        {
            if (MatriculaRequest.IsValid())
            {
                // A member must have both a member id and an entity other than 0, and must accept
                // the terms; non-members skip both checks.
                if (EsMiembroEntidadAsociada && (String.IsNullOrEmpty(MatriculaRequest.MiembroEntidadAsociadaId) || MatriculaRequest.EntidadAsociadaId == 0))
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaEstudiante, ResponseResults.FIELD_INCORRECT);
                }
                else if (!AceptarTerminos && EsMiembroEntidadAsociada)
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_Terminos, ResponseResults.FIELD_INCORRECT);
                }
                else
                {
                    // The toggle changes only the local field, so the request's membership flag is
                    // brought up to date here just before sending.
                    MatriculaRequest.MiembroEntidadAsociada = EsMiembroEntidadAsociada;
                    return new ViewModelMessage(await ApiServices.ActualizarMatricula(MatriculaRequest));
                }
            }
            else
                return MatriculaRequest.GetFirstErrorCode();
        }
    }
}
