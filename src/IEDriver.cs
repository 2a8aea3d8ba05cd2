using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace MivaVan
{
	/// <summary>
	/// Browser window for the online ordering site; fills in and submits its pages by element name.
	/// Under Mono the WebBrowser has no engine: it shows an empty area, Navigate loads nothing and
	/// Document stays null, so no element is found.
	/// </summary>
	public class IEDriver : Form
	{
		private WebBrowser webBrowser1;
		private bool loaded;

		public IEDriver()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.webBrowser1 = new WebBrowser();
			this.SuspendLayout();
			this.webBrowser1.Dock = DockStyle.Fill;
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
			this.ClientSize = new System.Drawing.Size(900, 650);
			this.Controls.Add(this.webBrowser1);
			this.Name = "IEDriver";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "e.lens Online";
			this.ResumeLayout(false);
		}

		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Frames complete on their own; the page is loaded when the browser says so.
			if(webBrowser1.ReadyState == WebBrowserReadyState.Complete)
				loaded = true;
		}

		/// <summary>
		/// Returns when the page has loaded, after 30 seconds, or after 2 seconds if the browser
		/// never started loading (no engine), pumping messages while it waits.
		/// </summary>
		public void Navigate(string url)
		{
			loaded = false;
			webBrowser1.Navigate(url);
			Stopwatch sw = Stopwatch.StartNew();
			while(!loaded && sw.ElapsedMilliseconds < 30000 &&
				!(webBrowser1.ReadyState == WebBrowserReadyState.Uninitialized && sw.ElapsedMilliseconds > 2000))
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		private HtmlElement FindElement(string name)
		{
			if(webBrowser1.Document == null)
				return null;
			HtmlElementCollection found = webBrowser1.Document.All.GetElementsByName(name);
			return found.Count > 0 ? found[0] : null;
		}

		public bool DoesElementExist(string name)
		{
			return FindElement(name) != null;
		}

		public void SetInputStringValue(string name, string value)
		{
			HtmlElement el = FindElement(name);
			if(el != null)
				el.SetAttribute("value", value);
		}

		/// <summary>
		/// Leaves the box alone when it already has the value. Otherwise clicks it (the page's
		/// handlers run) when click is true, else sets its checked property silently.
		/// </summary>
		public void SetCheckboxValue(string name, bool value, bool click)
		{
			HtmlElement el = FindElement(name);
			if(el == null)
				return;
			object dom = el.DomElement;
			if((bool)dom.GetType().InvokeMember("checked", BindingFlags.GetProperty, null, dom, null) == value)
				return;
			if(click)
				el.InvokeMember("click");
			else
				dom.GetType().InvokeMember("checked", BindingFlags.SetProperty, null, dom, new object[] { value });
		}

		public void ClickButton(string name)
		{
			HtmlElement el = FindElement(name);
			if(el != null)
				el.InvokeMember("click");
		}
	}
}
