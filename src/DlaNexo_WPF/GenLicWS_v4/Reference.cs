namespace DlaNexo_WPF.GenLicWS_v4 {
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajLicencjeDlaCompletedEventHandler(object sender, DajLicencjeDlaCompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajLicencjeDla4CompletedEventHandler(object sender, DajLicencjeDla4CompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajIloscStanowiskCompletedEventHandler(object sender, DajIloscStanowiskCompletedEventArgs e);
}
