/*
 * Lets code close an object through one Close method.
 */
namespace IxneNia.Utilities
{
    public interface IClosable
    {
        public void Close();
    }
}
