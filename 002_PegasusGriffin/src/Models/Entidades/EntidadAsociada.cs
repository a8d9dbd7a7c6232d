/*
 * Pairs a numeric identifier with a name; ToString yields the name alone.
 */
namespace Pegasus.Griffin.Models.Entidades
{
    public class EntidadAsociada
    {

        public int AssociatedEntityId { get; set; }

        public string Name { get; set; }
        public override string ToString() => Name;
    }
}
