/*
 * Internal class holding nothing but an empty public constructor.
 */
namespace Elmevia
{
    internal class NET 
    {
        public NET()
        {
        }
    }
}
