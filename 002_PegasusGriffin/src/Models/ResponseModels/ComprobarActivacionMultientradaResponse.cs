/*
 * Says whether activation is required and from when; both properties map to JSON by their own
 * names.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class ComprobarActivacionMultientradaResponse
    {
        public bool MustBeActivated { get; set; }
        public DateTime ActivationDate { get; set; }
    }
}
