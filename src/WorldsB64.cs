/*
 * Declares a partial class whose parameterless constructor performs no setup.
 */
namespace GrowaloneXNAEdition
{
    public partial class WorldsB64
    {
        public WorldsB64()
        {

        }
    }
}
