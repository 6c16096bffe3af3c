using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Licensing2
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private partial class LicenseSettings // license information class
        {
            internal bool Load(byte[] c)
            {
                try
                {
                    MemoryStream stream = new MemoryStream(c);
                    BinaryReader reader = new BinaryReader(stream); stream.Position = 0;
                    byte[] signature = reader.ReadBytes(reader.ReadInt32());
                    byte[] payload = reader.ReadBytes((int)(stream.Length - 4 - signature.Length)); reader.Close();
                    string text = Encoding.Unicode.GetString(payload, 0, payload.Length);
                    Entries.Clear();
                    Properties.Clear();
                    string[] parts = text.Split('|');
                    for (int index = 0; index < parts.Length / 2; index++)
                    {
                        switch (parts[index * 2])
                        {
                            case "siowanc": AllowOffline = ParseFlag(parts[index * 2 + 1]); break;
                            case "sdowlabr": AllowTrial = ParseFlag(parts[index * 2 + 1]); break;
                            case "sniu": ProductName = DecodeText(parts[index * 2 + 1]); break;
                            case "txuacbw6": IsAllowed = ParseFlag(parts[index * 2 + 1]); break;
                            case "txUWlpzAvxlp": CanRun = ParseFlag(parts[index * 2 + 1]); break;
                            case "smKtfb": ShowSplash = ParseFlag(parts[index * 2 + 1]); break;
                            case "txEwWm26yXx": AllowExport = ParseFlag(parts[index * 2 + 1]); break;
                            case "txSX7qVpRcV": AllowPrint = ParseFlag(parts[index * 2 + 1]); break;
                            case "txMYLPNnIJg3": AllowNetwork = ParseFlag(parts[index * 2 + 1]); break;
                            case "twonaoftsmc": AllowReset = ParseFlag(parts[index * 2 + 1]); break;
                            case "lrus": AllowSave = ParseFlag(parts[index * 2 + 1]); break;
                            case "lmWsMvCBgxhEli": AllowImport = ParseFlag(parts[index * 2 + 1]); break;
                            case "lmWltWnlq5mhX": Locale = DecodeText(parts[index * 2 + 1]); break;
                            case "smowibmvs": ShowBanner = ParseFlag(parts[index * 2 + 1]); break;
                            case "olr": AllowUpdate = ParseFlag(parts[index * 2 + 1]); break;
                            case "sfwnyai": AllowTelemetry = ParseFlag(parts[index * 2 + 1]); break;
                            case "olINOEyvrXv05GvsUYSO": AllowPlugins = ParseFlag(parts[index * 2 + 1]); break;
                            case "diwlct": ProductCode = DecodeText(parts[index * 2 + 1]); break;
                            case "sya": LicenseTypeName = DecodeText(parts[index * 2 + 1]); break;
                            case "sxdns": GraceDays = ParseNumber(parts[index * 2 + 1]); break;
                            case "yszJaNsR2jWM4f": ReminderDays = ParseNumber(parts[index * 2 + 1]); break;
                            case "t21rre3U5LZa25fwwOAt8": AllowDebug = ParseFlag(parts[index * 2 + 1]); break;
                            case "tde10IAiR7HVdj": AllowLogging = ParseFlag(parts[index * 2 + 1]); break;
                            case "twnstqmkj6mr": ExpiryWarningDays = ParseNumber(parts[index * 2 + 1]); break;
                            case "odInnJ": AllowAnalytics = ParseFlag(parts[index * 2 + 1]); break;
                            case "des": CheckUntil = ParseDate(parts[index * 2 + 1]); break;
                            case "nd": AllowBackup = ParseFlag(parts[index * 2 + 1]); break;
                            case "ia": RetryLimit = ParseNumber(parts[index * 2 + 1]); break;
                            case "eWhxskJF": AllowSync = ParseFlag(parts[index * 2 + 1]); break;
                            case "eylMAB": RetryDelay = ParseNumber(parts[index * 2 + 1]); break;
                            case "syaQkEUMyWwCB": AllowRemote = ParseFlag(parts[index * 2 + 1]); break;
                            case "luer": TimeoutSeconds = ParseNumber(parts[index * 2 + 1]); break;
                            case "r3XSvqBau9adX9": AllowCache = ParseFlag(parts[index * 2 + 1]); break;
                            case "odAqasbynlk": CheckInterval = ParseNumber(parts[index * 2 + 1]); break;
                            case "sar": AllowHooks = ParseFlag(parts[index * 2 + 1]); break;
                            case "syved": AllowScripts = ParseFlag(parts[index * 2 + 1]); break;
                            case "sniyo": AllowMacros = ParseFlag(parts[index * 2 + 1]); break;
                            case "fewe": AllowTemplates = ParseFlag(parts[index * 2 + 1]); break;
                            case "hkan": AllowPreview = ParseFlag(parts[index * 2 + 1]); break;
                            case "oerafmy": AllowBeta = ParseFlag(parts[index * 2 + 1]); break;
                            case "os": AllowLegacy = ParseFlag(parts[index * 2 + 1]); break;
                            case "sycWLJnumhnUBmORPQJ90": AllowCompat = ParseFlag(parts[index * 2 + 1]); break;
                            case "ypeoze": AllowSharing = ParseFlag(parts[index * 2 + 1]); break;
                            case "er": AllowDiagnostics = ParseFlag(parts[index * 2 + 1]); break;
                            case "sw": AllowCrashReports = ParseFlag(parts[index * 2 + 1]); break;
                            case "spykter": AllowAutoStart = ParseFlag(parts[index * 2 + 1]); break;
                            case "osle": AllowTray = ParseFlag(parts[index * 2 + 1]); break;
                            case "eK": AllowMetrics = ParseFlag(parts[index * 2 + 1]); break;
                            case "eWhPybnwkCN": SupportUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "fewoqwCxfjE": PurchaseUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "nitr": ActivationUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "TmZBPossrrlrvKM9ALl2": VerifyUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "esOQvqrals3nE9dfqgl": RegisterUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "wsnkp3w": DownloadUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "sa3yiv3x": ContactEmail = DecodeText(parts[index * 2 + 1]); break;
                            case "rms3kvx": HelpUrl = DecodeText(parts[index * 2 + 1]); break;
                            case "wxi": Comment = DecodeText(parts[index * 2 + 1]); break;
                            case "xd13H0o9uct": ExtraText = DecodeText(parts[index * 2 + 1]); break;
                            case "drpotyUctb":
                                string propertyText = DecodeText(parts[index * 2 + 1]);
                                string[] propertyParts = propertyText.Split('|');
                                for (int propertyIndex = 0; propertyIndex < propertyParts.Length / 2; propertyIndex++)
                                    Properties.Add(propertyParts[propertyIndex * 2].Replace("V9Xs9V", "="), propertyParts[propertyIndex * 2 + 1].Replace("LnP9mL", "="));
                                break;
                        }
                    }
                    if (AllowRemote || AllowAnalytics || AllowBackup || AllowSync || AllowLogging || AllowCache) { AllowHooks = false; }
                }
                catch { return false; }
                return true;
            }

            internal bool ParseFlag(string c)
            {
                if (c == "dAEtv1wusUq0") { return true; }
                return false;
            }

            internal int ParseNumber(string c)
            {
                return Convert.ToInt32(c);
            }

            internal string DecodeText(string c)
            {
                if (c.Length > 0)
                {
                    Byte[] bytes = Convert.FromBase64String(c);
                    return Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
                }
                else
                    return "";
            }

            internal DateTime ParseDate(string c)
            {
                string year = c.Substring(0, 4);
                string month = c.Substring(4, 2);
                string day = c.Substring(6, 2);
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }
        }


        internal class KeyProcessor
        {
            private Object service;

            public KeyProcessor(string c)
            {
                service = new ActivationService(c);
            }

            public byte[] Activate(byte[] c)
            {
                return ((ActivationService)service).Activate(c);
            }
        }

        [GeneratedCodeAttribute("wsdl", "2.0.50727.42"), DesignerCategoryAttribute("code"), DebuggerStepThroughAttribute(), WebServiceBindingAttribute(Name = "ActivationServiceSoap", Namespace = "http://tempuri.org/")]
        internal class ActivationService : SoapHttpClientProtocol
        {

            private System.Threading.SendOrPostCallback activateOperationCompleted;
            /// <remarks/>
            public ActivationService(string c) { this.Url = c; }

            private DecryptingLicenseProvider.eqNPCvkaO3meqfDpbO activateCompleted;

            /// <remarks/>
            public event DecryptingLicenseProvider.eqNPCvkaO3meqfDpbO ActivateCompleted { add { activateCompleted += value; } remove { activateCompleted -= value; } }

            [SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            [return: XmlElementAttribute(DataType = "base64Binary")]
            public byte[] Activate([XmlElementAttribute(DataType = "base64Binary")] byte[] license)
            {
                object[] results = this.Invoke("Activate", new object[] { license });
                return ((byte[])(results[0]));
            }

            /// <remarks/>
            public System.IAsyncResult BeginActivate(byte[] c, System.AsyncCallback e, object i) { return this.BeginInvoke("Activate", new object[] { c }, e, i); }

            /// <remarks/>
            public byte[] EndActivate(System.IAsyncResult c)
            {
                object[] e = EndInvoke(c);
                return ((byte[])(e[0]));
            }

            /// <remarks/>
            public void ActivateAsync(byte[] c) { ActivateAsync(c, null); }

            /// <remarks/>
            public void ActivateAsync(byte[] c, object e)
            {
                if ((this.activateOperationCompleted == null))
                {
                    this.activateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateOperationCompleted);
                }
                this.InvokeAsync("Activate", new object[] { c }, this.activateOperationCompleted, e);
            }

            private void OnActivateOperationCompleted(object c)
            {
                if ((this.activateCompleted != null))
                {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs e = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(c));
                    this.activateCompleted(this, new ActivateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                }
            }

            /// <remarks/>
            public void CancelActivate(object c) { this.CancelAsync(c); }
        }
        [GeneratedCodeAttribute("wsdl", "2.0.50727.42"), DebuggerStepThroughAttribute(), DesignerCategoryAttribute("code")]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
        {

            private object[] results;

            internal ActivateCompletedEventArgs(object[] c, Exception e, bool i, object o) : base(e, i, o) { results = c; }

            /// <remarks/>
            public byte[] GetResult()
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(results[0]));
            }
        }


        private class LicenseActivator
        {
            internal static DecryptingLicenseProvider.LicenseActivator Instance;

            internal Timer timer;
            private DecryptingLicenseProvider.LicenseSettings settings;
            private Assembly assembly;

            public LicenseActivator(DecryptingLicenseProvider.LicenseSettings c, Assembly e)
            {
                assembly = e;
                settings = c;
            }

            public void Stop()
            {
                if (timer != null)
                {
                    timer.Dispose();
                }

                Instance = null;
            }

            internal void OnExpired(object c)
            {
                try
                {
                    timer.Dispose();
                }
                catch
                {
                }

                try
                {
                    LicenseServices.License.GetInstance().ejRZYIFIb(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
                    if (LicenseServices.License.GetInstance().eUvSj5YBi() == IntelliLock.Licensing.LicenseLocation.HDD)
                    {
                        LicenseServices.License.GetInstance().enRtH6Uke(LicenseServices.License.GetInstance().e7QNuYQLn());
                    }

                    if (LicenseServices.License.GetInstance().eUvSj5YBi() ==
                        IntelliLock.Licensing.LicenseLocation.ExternalAssembly)
                    {
                        LicenseServices.License.GetInstance().eK68XydAA(
                            LicenseServices.License.GetInstance().e7QNuYQLn());
                    }

                    if (settings.AllowMetrics)
                    {
                        ProcessTerminator.KillTimer = new Timer(new DecryptingLicenseProvider.ProcessTerminator().OnTimer, null, 90000, 30000);
                        if (settings.AllowPreview)
                        {
                            try
                            {
                                DecryptingLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                            }
                            catch
                            {
                            }
                        }

                        string message = settings.ContactEmail;
                        DecryptingLicenseProvider.ShowMessage(message);
                    }
                    if (settings.AllowPreview)
                    {
                        try
                        {
                            DecryptingLicenseProvider.TerminateProcess(DecryptingLicenseProvider.GetCurrentProcess(), 1);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private class ProcessTerminator
        {
            internal static Timer KillTimer;

            internal void OnTimer(object c)
            {
                KillTimer.Dispose();
                try
                {
                    DecryptingLicenseProvider.TerminateProcess(DecryptingLicenseProvider.GetCurrentProcess(), 1);
                }
                catch
                {
                }
            }
        }

        private partial class LicenseValidator
        {
            internal static DecryptingLicenseProvider.LicenseValidator Instance;

            internal Timer timer;
            internal int checkCount;
            internal int checkLimit;
            private DecryptingLicenseProvider.LicenseSettings settings;
            private DecryptingLicenseProvider.LicenseData data;
            private Type licensedType;
            private byte[] firstKey = new byte[0];
            private byte[] secondKey = new byte[0];

            public LicenseValidator(DecryptingLicenseProvider.LicenseSettings c, DecryptingLicenseProvider.LicenseData e, Type i, byte[] o, byte[] ae)
            {
                settings = c;
                data = e;
                licensedType = i;
                firstKey = o;
                secondKey = ae;
            }

            public void Stop()
            {
                if (timer != null)
                {
                    timer.Dispose();
                }

                Instance = null;
            }
        }
    }
}
