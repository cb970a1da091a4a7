/*
 * Provides a SOAP client for the CRM web service together with the XML-serializable types it sends
 * and receives. A caller builds a QueryExpression and passes it to RetrieveMultiple, which returns
 * a collection of typed business entities, or passes a WhoAmIRequest to Execute. The XML
 * serializer maps each class, field and enum member to an element or value by its name within the
 * stated namespace. For that reason, renaming any of them changes the XML on the wire.
 */
namespace Ralviro.Crm.Tools.CrmService3
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Serialization;

    // The client of Microsoft CRM 3.0's CrmService web service
    // (http://SERVER/mscrmservices/2006/crmservice.asmx), as a web reference generates it,
    // with only the calls and members this program uses.

    [WebServiceBinding(Name = "CrmServiceSoap", Namespace = CrmService.WebServicesNamespace)]
    public class CrmService : SoapHttpClientProtocol
    {
        /// <summary>
        /// These namespace strings form part of the message contract. Every XmlType and
        /// SoapDocumentMethod attribute below builds on them.
        /// </summary>
        internal const string WebServicesNamespace = "http://schemas.microsoft.com/crm/2006/WebServices";
        internal const string QueryNamespace = "http://schemas.microsoft.com/crm/2006/Query";
        internal const string CoreTypesNamespace = "http://schemas.microsoft.com/crm/2006/CoreTypes";

        /// <summary>
        /// The SOAP action is formed from the namespace plus "/RetrieveMultiple". The request
        /// parameter and the result element are wrapped in an element named after the method.
        /// </summary>
        [SoapDocumentMethod(WebServicesNamespace + "/RetrieveMultiple", RequestNamespace = WebServicesNamespace, ResponseNamespace = WebServicesNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetrieveMultipleResult")]
        public BusinessEntityCollection RetrieveMultiple(QueryBase query)
        {
            // Invoke returns the method's return value and any out values as an array, and element
            // 0 is the return value. A SOAP fault surfaces as an exception instead.
            return (BusinessEntityCollection)this.Invoke("RetrieveMultiple", new object[] { query })[0];
        }

        /// <summary>
        /// The Request and Response names are fixed by the XmlElement attributes, while the
        /// concrete derived type is carried as xsi:type.
        /// </summary>
        [SoapDocumentMethod(WebServicesNamespace + "/Execute", RequestNamespace = WebServicesNamespace, ResponseNamespace = WebServicesNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Response")]
        public Response Execute([XmlElement("Request")] Request request)
        {
            // The caller casts the result to the response type that matches the request, for
            // example WhoAmIResponse for WhoAmIRequest.
            return (Response)this.Invoke("Execute", new object[] { request })[0];
        }
    }

    /// <summary>
    /// XmlInclude registers QueryExpression with the serializer, which lets a QueryBase parameter
    /// be sent as that derived type.
    /// </summary>
    [XmlInclude(typeof(QueryExpression))]
    [XmlType(Namespace = CrmService.QueryNamespace)]
    public abstract class QueryBase
    {
        /// <summary>
        /// The serializer writes this as a plain string, so it must hold the entity's logical name,
        /// such as "account".
        /// </summary>
        public string EntityName;

        /// <summary>
        /// The listed Attributes are the only ones the server fills on the returned entities.
        /// </summary>
        public ColumnSet ColumnSet;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public class QueryExpression : QueryBase
    {
        public FilterExpression Criteria;

        /// <summary>
        /// Each array item is written as an "Order" element inside "Orders". The server applies the
        /// orders in array order.
        /// </summary>
        [XmlArrayItem("Order")]
        public OrderExpression[] Orders;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public class ColumnSet
    {
        /// <summary>
        /// Each name is written as an "Attribute" element inside "Attributes".
        /// </summary>
        [XmlArrayItem("Attribute")]
        public string[] Attributes;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public class FilterExpression
    {
        /// <summary>
        /// And is the only operator declared, so every condition in Conditions must hold.
        /// </summary>
        public LogicalOperator FilterOperator;

        [XmlArrayItem("Condition")]
        public ConditionExpression[] Conditions;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public class ConditionExpression
    {
        public string AttributeName;

        public ConditionOperator Operator;

        /// <summary>
        /// The element type is object, so the serializer writes each value with its xsi:type.
        /// </summary>
        [XmlArrayItem("Value")]
        public object[] Values;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public enum ConditionOperator
    {
        /// <summary>
        /// Enum members are serialized by their names, so these names must match the server's
        /// values exactly.
        /// </summary>
        OnOrAfter,
        OnOrBefore
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public enum LogicalOperator
    {
        /// <summary>
        /// This enum contains only the member that the program uses.
        /// </summary>
        And
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public class OrderExpression
    {
        public string AttributeName;

        public OrderType OrderType;
    }

    [XmlType(Namespace = CrmService.QueryNamespace)]
    public enum OrderType
    {
        /// <summary>
        /// Ascending is the only sort direction declared.
        /// </summary>
        Ascending
    }

    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public enum EntityName
    {
        /// <summary>
        /// These lowercase names are the serialized values and must not be renamed.
        /// </summary>
        account,
        systemuser
    }

    /// <summary>
    /// The serializer knows only the derived request types listed here, which means WhoAmIRequest
    /// alone.
    /// </summary>
    [XmlInclude(typeof(WhoAmIRequest))]
    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public abstract class Request
    {
    }

    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public class WhoAmIRequest : Request
    {
    }

    /// <summary>
    /// Only WhoAmIResponse is registered here, so it is the only response type the client can read.
    /// </summary>
    [XmlInclude(typeof(WhoAmIResponse))]
    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public abstract class Response
    {
    }

    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public class WhoAmIResponse : Response
    {
        /// <summary>
        /// The serializer reads this value from its element text as a GUID.
        /// </summary>
        public Guid UserId;
    }

    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public class BusinessEntityCollection
    {
        /// <summary>
        /// Each item is written as a "BusinessEntity" element, and its actual class is chosen by
        /// its xsi:type.
        /// </summary>
        [XmlArrayItem("BusinessEntity")]
        public BusinessEntity[] BusinessEntities;
    }

    /// <summary>
    /// Only systemuser and account can be deserialized as entities.
    /// </summary>
    [XmlInclude(typeof(systemuser))]
    [XmlInclude(typeof(account))]
    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public abstract class BusinessEntity
    {
    }

    /// <summary>
    /// The class name is also the XML type name, so its lowercase spelling has to stay.
    /// </summary>
    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public class systemuser : BusinessEntity
    {
        public string fullname;

        /// <summary>
        /// The id arrives as a Key element rather than as a bare GUID.
        /// </summary>
        public Key systemuserid;
    }

    [XmlType(Namespace = CrmService.WebServicesNamespace)]
    public class account : BusinessEntity
    {
        /// <summary>
        /// The date stays as the server's text because it is not parsed into a DateTime.
        /// </summary>
        public CrmDateTime modifiedon;

        public string name;
    }

    /// <summary>
    /// XmlText maps the element's text content to Value, with no child element.
    /// </summary>
    [XmlType(Namespace = CrmService.CoreTypesNamespace)]
    public class Key
    {
        /// <summary>
        /// The text must be a valid GUID, or else deserialization fails.
        /// </summary>
        [XmlText]
        public Guid Value;
    }

    [XmlType(Namespace = CrmService.CoreTypesNamespace)]
    public class CrmDateTime
    {
        /// <summary>
        /// The date text is kept exactly as the server sent it.
        /// </summary>
        [XmlText]
        public string Value;
    }
}
