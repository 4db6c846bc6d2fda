namespace DlaNexo_WPF.GenLicWS_v4 {
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="LicGen_v4Soap", Namespace="http://tempuri.org/")]
public partial class LicGen_v4 : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <remarks/>
    public LicGen_v4() {
        this.Url = global::DlaNexo_WPF.Properties.Settings.Default.DlaNexo_WPF_GenLicWS_v4_LicGen_v4;
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DajLicencjeDla", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string DajLicencjeDla(ref string nrLicencji, string nip, string klient, string program, string wersja, out bool czyDemo, out string licencja, out System.DateTime dtWazna, out string dystrybutor, out int stanowiska) {
        object[] results = this.Invoke("DajLicencjeDla", new object[] {
                    nrLicencji,
                    nip,
                    klient,
                    program,
                    wersja});
        nrLicencji = ((string)(results[1]));
        czyDemo = ((bool)(results[2]));
        licencja = ((string)(results[3]));
        dtWazna = ((System.DateTime)(results[4]));
        dystrybutor = ((string)(results[5]));
        stanowiska = ((int)(results[6]));
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DajLicencjeDla4", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string DajLicencjeDla4(ref string nrLicencji, string nip, string klient, string program, string wersja, string guid, out bool czyDemo, out string licencja, out System.DateTime dtWazna, out string dystrybutor, out int stanowiska) {
        object[] results = this.Invoke("DajLicencjeDla4", new object[] {
                    nrLicencji,
                    nip,
                    klient,
                    program,
                    wersja,
                    guid});
        nrLicencji = ((string)(results[1]));
        czyDemo = ((bool)(results[2]));
        licencja = ((string)(results[3]));
        dtWazna = ((System.DateTime)(results[4]));
        dystrybutor = ((string)(results[5]));
        stanowiska = ((int)(results[6]));
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DajLicencjeDlaObszar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string DajLicencjeDlaObszar(ref string nrLicencji, string nip, string klient, string program, string wersja, string guid, out bool czyDemo, out string licencja, out System.DateTime dtWazna, out string dystrybutor, out int stanowiska) {
        object[] results = this.Invoke("DajLicencjeDlaObszar", new object[] {
                    nrLicencji,
                    nip,
                    klient,
                    program,
                    wersja,
                    guid});
        nrLicencji = ((string)(results[1]));
        czyDemo = ((bool)(results[2]));
        licencja = ((string)(results[3]));
        dtWazna = ((System.DateTime)(results[4]));
        dystrybutor = ((string)(results[5]));
        stanowiska = ((int)(results[6]));
        return ((string)(results[0]));
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajLicencjeDlaCompletedEventHandler(object sender, DajLicencjeDlaCompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajLicencjeDla4CompletedEventHandler(object sender, DajLicencjeDla4CompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
public delegate void DajIloscStanowiskCompletedEventHandler(object sender, DajIloscStanowiskCompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class DajLicencjeDlaCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    internal DajLicencjeDlaCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class DajLicencjeDla4CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    internal DajLicencjeDla4CompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class DajIloscStanowiskCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    internal DajIloscStanowiskCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
    }
}
}
