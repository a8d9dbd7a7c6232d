using Newtonsoft.Json;
using System.Collections.Generic;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Access card with the plates assigned to it; only the card's trailing digits are held in
    /// Numero.
    /// </summary>
    public class Tarjeta
    {
        /// <summary>
        /// Número de la tarjeta
        /// </summary>
        [JsonProperty(PropertyName = "ClientsCardNumber")]
        public string Numero { get; set; }
        /// <summary>
        /// Número de la tarjeta formateado
        /// </summary>
        public string NumeroFormato => $"**** **** **** {Numero}";
        /// <summary>
        /// Número de matrículas que tiene asignadas
        /// </summary>
        public int NumeroMatriculas => Matriculas.Count;
        /// <summary>
        /// Número de matrículas formateado
        /// </summary>
        public string MatriculasFormato => $"{NumeroMatriculas} {Language.MenuTarjetas_Asignados}";
        /// <summary>
        /// Identificador de la tarjeta
        /// </summary>
        [JsonProperty(PropertyName = "ClientsCardId")]
        public long Id { set; get; }
        /// <summary>
        /// Fecha de caducidad de la tarjeta
        /// </summary>
        [JsonProperty(PropertyName = "Expiration")]
        public string Caducidad { set; get; }
        /// <summary>
        /// Lista de matriculas asignadas a la tarjeta
        /// </summary>
        public List<Matricula> Matriculas { set; get; }

        /// <summary>
        /// Constructor que define un número y asigna la lista de matriculas
        /// </summary>
        /// <param name="numero">Número de tarjeta</param>
        public Tarjeta(string numero = "", long id = 0)
        {
            // The list is created here so NumeroMatriculas never hits null after construction,
            // unless it is later set to null.
            Numero = numero;
            Matriculas = new List<Matricula>();
            Id = id;
        }
        /// <summary>
        /// Same masked text as NumeroFormato, used where the card is shown in a list.
        /// </summary>
        public override string ToString()
        {
            return $"**** **** **** {Numero}";
        }
    }
}
