namespace MivaVan
{
	/// <summary>
	/// Asks for the tray (job) name a Direct tracing is saved under.
	/// </summary>
	public class TrayPrompt : elensCom.Prompt
	{
		public TrayPrompt() : base("Tray:", "Tray", "")
		{
		}

		public void SetTray(string tray)
		{
			tb_Value.Text = tray;
		}

		public string GetTray()
		{
			return GetResult();
		}
	}
}
