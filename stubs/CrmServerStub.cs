// A stand-in for the Microsoft CRM 3.0 server, for trying and testing the viewer's user lookup
// where no CRM server is at hand. It is not the server: it listens on 127.0.0.1 at the port given
// on its command line and answers the two SOAP calls of CrmService that the viewer makes, Execute
// with a WhoAmIRequest (the caller is the first user) and RetrieveMultiple of a QueryExpression on
// systemuser, from users.txt beside it (a user a line: id, a space, full name). Any other request
// gets a SOAP fault.
namespace Ralviro.Crm.Tools.Stubs
{
    using System;
    using System.IO;
    using System.Net;
    using System.Xml;
    using System.Linq;
    using System.Collections.Generic;

    public static class CrmServerStub
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private const string WebServicesNamespace = "http://schemas.microsoft.com/crm/2006/WebServices";
        private const string QueryNamespace = "http://schemas.microsoft.com/crm/2006/Query";

        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/mscrmservices/2006/");
            listener.Prefixes.Add("http://localhost:" + args[0] + "/mscrmservices/2006/");
            listener.Start();
            Console.WriteLine("CRM server stand-in listening on 127.0.0.1:" + args[0]);

            while (true)
            {
                Answer(listener.GetContext());
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            MemoryStream response = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(response);
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
            writer.WriteStartElement("Body", SoapNamespace);
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", SoapNamespace);
                ns.AddNamespace("q", QueryNamespace);

                List<string[]> users = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt"))
                    .Where(line => line.Trim().Length > 0)
                    .Select(line => line.Trim().Split(new char[] { ' ' }, 2))
                    .ToList();

                XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                XmlElement argument = (XmlElement)call.FirstChild;
                string type = argument.GetAttribute("type", XsiNamespace);

                if (call.LocalName == "Execute" && type.EndsWith("WhoAmIRequest"))
                {
                    writer.WriteStartElement("ExecuteResponse", WebServicesNamespace);
                    writer.WriteStartElement("Response", WebServicesNamespace);
                    writer.WriteAttributeString("type", XsiNamespace, "WhoAmIResponse");
                    writer.WriteElementString("UserId", WebServicesNamespace, users[0][0]);
                }
                else if (call.LocalName == "RetrieveMultiple" && type.EndsWith("QueryExpression")
                    && argument.SelectSingleNode("q:EntityName", ns).InnerText == "systemuser")
                {
                    // a user's attributes by name, as the query's columns and orders name them
                    List<Dictionary<string, string>> rows = users
                        .Select(user => new Dictionary<string, string> { { "systemuserid", user[0] }, { "fullname", user[1] } })
                        .ToList();

                    XmlNodeList orders = argument.SelectNodes("q:Orders/q:Order", ns);
                    for (int i = orders.Count - 1; i >= 0; i--)
                    {
                        string attribute = orders[i].SelectSingleNode("q:AttributeName", ns).InnerText;
                        rows = (orders[i].SelectSingleNode("q:OrderType", ns).InnerText == "Descending")
                            ? rows.OrderByDescending(row => row[attribute], StringComparer.CurrentCulture).ToList()
                            : rows.OrderBy(row => row[attribute], StringComparer.CurrentCulture).ToList();
                    }

                    // every value is taken before the answer is written, so that a column
                    // the users don't have gets a fault
                    string[] columns = argument.SelectNodes("q:ColumnSet/q:Attributes/q:Attribute", ns)
                        .Cast<XmlNode>().Select(node => node.InnerText).ToArray();
                    List<string[]> values = rows.Select(row => columns.Select(column => row[column]).ToArray()).ToList();

                    writer.WriteStartElement("RetrieveMultipleResponse", WebServicesNamespace);
                    writer.WriteStartElement("RetrieveMultipleResult", WebServicesNamespace);
                    writer.WriteStartElement("BusinessEntities", WebServicesNamespace);
                    foreach (string[] row in values)
                    {
                        writer.WriteStartElement("BusinessEntity", WebServicesNamespace);
                        writer.WriteAttributeString("type", XsiNamespace, "systemuser");
                        for (int i = 0; i < columns.Length; i++)
                        {
                            writer.WriteElementString(columns[i], WebServicesNamespace, row[i]);
                        }
                        writer.WriteEndElement();
                    }
                }
                else
                {
                    throw new NotSupportedException("The CRM server stand-in does not answer this request.");
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                writer.WriteStartElement("Fault", SoapNamespace);
                writer.WriteElementString("faultcode", "soap:Server");
                writer.WriteElementString("faultstring", ex.Message);
            }

            // closing the writer ends the elements still open
            writer.Close();
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.Close(response.ToArray(), false);
        }
    }
}
