// SOAP 1.1 client proxy of the online ordering site's tracing service (namespace http://tempuri.org/),
// in the form wsdl.exe gives such a proxy.
namespace MivaVan.ElensOnline {
	using System;
	using System.Web.Services;
	using System.Diagnostics;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.ComponentModel;


	/// <remarks/>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="miriRenWebServiceSoap", Namespace="http://tempuri.org/")]
	public partial class miriRenWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

		/// <remarks/>
		public miriRenWebService() {
			// Only a default address; Url has to be set to another host before a call to reach the
			// real site.
			this.Url = "http://localhost/TracingService.asmx";
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendTracingWithZDataAndOrigShapeCompressed", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string SendTracingWithZDataAndOrigShapeCompressed(string appID, string userName, string password, string jobNumber, string shape, string zData, string origShape) {
			// Invoke sends the seven strings, in this order, as the elements of the wrapped SOAP
			// request and blocks until the reply; a SOAP fault or HTTP failure comes back as an
			// exception from Invoke.
			object[] results = this.Invoke("SendTracingWithZDataAndOrigShapeCompressed", new object[] {
						appID,
						userName,
						password,
						jobNumber,
						shape,
						zData,
						origShape});
			// The reply carries one value, the service's string result, returned to the caller
			// unchanged.
			return ((string)(results[0]));
		}
	}
}
