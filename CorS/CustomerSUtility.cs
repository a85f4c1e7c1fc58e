/*
 * Holds a plain record of an id, a name and a group id.
 */
namespace CorS
{
    class CustomerSUtility
    {

        public class CustomerSBinding
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public long GroupSId { get; set; }
        }
    }
}
