// Stand-in for the licence server (the ProductLicenceSvc web service), which can't be had here.
// It answers PactClient's two SOAP calls on this machine and always refuses: ActivateLicence
// answers false, GetLicence a licence table with no rows. It prints each call it answers.
// Start: mono LicenceServer.exe [prefix], default http://127.0.0.1:8731/
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public class LicenceServer
    {
        public const string DefaultPrefix = "http://127.0.0.1:8731/";
        private const string Ns = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();

        public static void Main(string[] args)
        {
            new LicenceServer(args.Length > 0 ? args[0] : DefaultPrefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public LicenceServer(string prefix)
        {
            this.listener.Prefixes.Add(prefix);
            this.listener.Start();
            Console.WriteLine("Licence server stand-in at " + prefix + " (refuses every licence)");
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = this.listener.GetContext(); }
                catch (Exception) { return; }
                using (HttpListenerResponse res = ctx.Response)
                {
                    string method = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"').Replace(Ns, "");
                    Console.WriteLine(DateTime.Now + " " + method + ": refused");
                    if (method != "ActivateLicence" && method != "GetLicence")
                    {
                        res.StatusCode = 404;
                        continue;
                    }
                    res.ContentType = "text/xml; charset=utf-8";
                    using (XmlWriter w = XmlWriter.Create(res.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                    {
                        w.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                        w.WriteStartElement("soap", "Body", null);
                        w.WriteStartElement(method + "Response", Ns);
                        w.WriteStartElement(method + "Result", Ns);
                        if (method == "ActivateLicence")
                            w.WriteString("false");
                        else
                            WriteNoLicence(w);
                        w.WriteEndDocument();
                    }
                }
            }
        }

        /// <summary>The licence table with the columns that Licence.FromDataSet reads, and no rows.</summary>
        private static void WriteNoLicence(XmlWriter w)
        {
            DataSet ds = new DataSet("Licences");
            DataTable t = ds.Tables.Add("Licence");
            t.Columns.Add("ActivationKey", typeof(string));
            t.Columns.Add("UserKey", typeof(string));
            t.Columns.Add("DateActivated", typeof(DateTime));
            t.Columns.Add("LicenceExpiration", typeof(DateTime));
            t.Columns.Add("Limitation", typeof(byte));
            ds.WriteXmlSchema(w);
            ds.WriteXml(w, XmlWriteMode.DiffGram);
        }
    }
}
