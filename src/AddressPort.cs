/// <summary>
/// Holds a host string and port number for a socket connection.
/// </summary>
public class AddressPort
{
	public string address;
	public int port;
	public AddressPort(string _address, int _port)
	{
		address = _address;
		port = _port;
	}
}
