/*
 * Holds one server address for the address drop-down and shows it as its text.
 */
namespace WelriLix.mediators
{
    public class AddressInfo
    {
        public string Address { get; set; }

        public override string ToString()
        {
            return Address;
        }
    }
}
