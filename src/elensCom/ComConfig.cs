namespace elensCom
{
	/// <summary>
	/// Where the host finds the tracer. Port is a serial port name (COM1, /dev/ttyS0; 9600 8N1),
	/// or host:port of a tracer on the network; "ELENS" means no tracer (paper tracings are
	/// scanned instead).
	/// </summary>
	public class ComConfig
	{
		public string Port = "COM1";
	}
}
