/*
 * Loads the client's cards and their plates, attaching each plate to the card whose Id equals its
 * IdTarjeta, and exposes them with the card numbers and an empty flag. Both loading methods store
 * whether any card exists as the persistent "TieneTarjetas" flag and save it before asking for
 * plates. InicializarDatos skips the plate request when there are no cards and assigns a new
 * collection. ActualizarTabla always requests plates and refills the existing collection.
 * EliminarTarjeta removes a card locally only after the server accepts the deletion, and refuses
 * cards that have plates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{ 

    class TarjetasViewModel : BaseViewModel
    {
        public bool NoData => TarjetasCliente.Count == 0;

        public override async System.Threading.Tasks.Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<List<Tarjeta>> tarjetasResponse = await ApiServices.ObtenerTarjetas();

            if (tarjetasResponse.Success)
            {
                bool hasCards = tarjetasResponse.Data.Count > 0;
                VariablesPersistentes.EscribirBooleano("TieneTarjetas", hasCards);
                await VariablesPersistentes.GuardarCambios();
                if (hasCards)
                {
                    ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
                    if (matriculasResponse.Success)
                    {
                        // HasPlates counts plates across all cards; it is set here and nowhere
                        // else in this class.
                        HasPlates = matriculasResponse.Data.Count > 0;
                        // Every plate is compared with every card: 3 cards and 4 plates give 12
                        // comparisons. A plate whose IdTarjeta matches no card is not attached
                        // anywhere.
                        foreach (Tarjeta tarjeta in tarjetasResponse.Data)
                        {
                            foreach (Matricula matricula in matriculasResponse.Data)
                            {
                                if (matricula.IdTarjeta == tarjeta.Id)
                                {
                                    tarjeta.Matriculas.Add(matricula);
                                }
                            }
                        }
                    }
                    else
                    {
                        // On plate failure the method returns before TarjetasCliente is assigned,
                        // so it keeps its previous value (empty on first load).
                        return new ViewModelMessage(matriculasResponse);
                    }                    
                }
                TarjetasCliente = new ObservableCollection<Tarjeta>(tarjetasResponse.Data);
                // Built from the same response list, so the numbers follow the card order.
                NumerosTarjetas = tarjetasResponse.Data.Select(x => x.Numero).ToList();
            }
            OnPropertyChanged(nameof(NoData));
            return new ViewModelMessage(tarjetasResponse);
        }

        // Metodo para eliminar una tarjeta si no tiene Matriculas
        public async System.Threading.Tasks.Task<ViewModelMessage> EliminarTarjeta(long id)
        {
            bool encontrado = false;
            Tarjeta tarjeta = null;

            // Linear search by Id; the first matching card is used.
            foreach(Tarjeta item in TarjetasCliente)
            {
                if(item.Id == id)
                {
                    tarjeta = item;
                    encontrado = true;
                    break;
                }
            }
            if (encontrado)
            {
                // Only a card whose NumeroMatriculas is zero is sent for deletion. Otherwise an
                // error message with SERVER_ERROR is returned without any request.
                if (tarjeta.NumeroMatriculas == 0)
                {
                    ApiResponse response = await ApiServices.EliminarTarjeta(id);

                    if (response.Success)
                    {
                        // The local list changes only after the server reports success, so a
                        // failed deletion leaves the card shown.
                        TarjetasCliente.Remove(tarjeta);
                    }
                    OnPropertyChanged(nameof(NoData));
                    return new ViewModelMessage(response);
                }
                return ViewModelMessage.ErrorMessage(Language.ERROR_TarjetaMatriculas, ResponseResults.SERVER_ERROR);
            }
            // An id that is not in the list makes no request and returns success.
            OnPropertyChanged(nameof(NoData));
            return ViewModelMessage.SuccessMessage(null);
        }

        public async System.Threading.Tasks.Task<ViewModelMessage> ActualizarTabla()
        {
            ApiResponse<List<Tarjeta>> tarjetasResponse = await ApiServices.ObtenerTarjetas();

            // Cleared right after the card request returns, so the list stays empty if either
            // request fails.
            TarjetasCliente.Clear();

            if (tarjetasResponse.Success)
            {

                bool hasCards = tarjetasResponse.Data.Count > 0;
                VariablesPersistentes.EscribirBooleano("TieneTarjetas", hasCards);
                await VariablesPersistentes.GuardarCambios();

                ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
                if (matriculasResponse.Success)
                {
                    // Cleared again after the awaits: a refresh that overlapped this one may have filled it.
                    TarjetasCliente.Clear();
                    foreach (Tarjeta tarjeta in tarjetasResponse.Data)
                    {
                        // Emptied before matching, so each card ends up holding only plates from
                        // this response.
                        tarjeta.Matriculas.Clear();
                        foreach (Matricula matricula in matriculasResponse.Data)
                        {
                            if (matricula.IdTarjeta == tarjeta.Id)
                            {
                                tarjeta.Matriculas.Add(matricula);
                            }
                        }
                        TarjetasCliente.Add(tarjeta);
                    }
                    // Not updated when the plate request fails, so the previous numbers remain.
                    NumerosTarjetas = tarjetasResponse.Data.Select(x => x.Numero).ToList();
                }
                else
                {
                    OnPropertyChanged(nameof(NoData));
                    return new ViewModelMessage(matriculasResponse);
                }
            }

            OnPropertyChanged(nameof(NoData));
            return new ViewModelMessage(tarjetasResponse);
        }

        /// <summary>
        /// Filled by both loading methods and shrunk by EliminarTarjeta; NoData is derived from its
        /// count.
        /// </summary>
        public ObservableCollection<Tarjeta> TarjetasCliente = new ObservableCollection<Tarjeta>();
        public List<string> NumerosTarjetas;
        public bool HasPlates;
    }
}
