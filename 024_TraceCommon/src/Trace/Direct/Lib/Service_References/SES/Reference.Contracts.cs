using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Xml.Schema;
using System.Runtime.Serialization;

namespace Trace.Direct.Lib.Service_References.SES {
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="DispositionType", Namespace="http://schemas.datacontract.org/2004/07/Ses.Core.Model")]
    public enum DispositionType : int {
        
        /// <remarks/>
        [EnumMember()]
        Dispatched = 0,
        
        /// <remarks/>
        [EnumMember()]
        Displayed = 1,
        
        /// <remarks/>
        [EnumMember()]
        Processed = 2,
        
        /// <remarks/>
        [EnumMember()]
        Deleted = 3,
        
        /// <remarks/>
        [EnumMember()]
        Failed = 4,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Importance", Namespace="http://schemas.datacontract.org/2004/07/Ses.Core.Model")]
    public enum Importance : int {
        
        /// <remarks/>
        [EnumMember()]
        None = 0,
        
        /// <remarks/>
        [EnumMember()]
        Highest = 1,
        
        /// <remarks/>
        [EnumMember()]
        High = 2,
        
        /// <remarks/>
        [EnumMember()]
        Normal = 3,
        
        /// <remarks/>
        [EnumMember()]
        Low = 4,
        
        /// <remarks/>
        [EnumMember()]
        Lowest = 5,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1", ConfigurationName="SES.SecureIntegrationServiceImap")]
    public interface SecureIntegrationServiceImap {
        
        // CODEGEN: Generating message contract since the operation GetMessageNumber is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageNumber", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageNumberResponse")]
        int GetMessageNumber(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation GetReadMessageNumber is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetReadMessageNumber", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetReadMessageNumberResponse")]
        int GetReadMessageNumber(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation GetMessageList is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageList", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageListResponse")]
        MessageSummary[] GetMessageList(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation GetMessageHeader is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageHeader", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageHeaderResponse")]
        SesHeader GetMessageHeader(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation GetMessageHeaderList is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageHeaderList", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageHeaderListResponse")]
        System.Collections.Generic.Dictionary<long, SesHeader> GetMessageHeaderList(MessageHeaderListRequest request);
        
        // CODEGEN: Generating message contract since the operation GetMessage is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessage", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/GetMessageResponse")]
        SesMessage GetMessage(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation SendMessage is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SendMessage", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SendMessageResponse")]
        string SendMessage(SesMessage message);
        
        // CODEGEN: Generating message contract since the operation DeleteMessage is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/DeleteMessage", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/DeleteMessageResponse")]
        bool DeleteMessage(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation UpdateMessageStatus is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/UpdateMessageStatus", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/UpdateMessageStatusResponse")]
        bool UpdateMessageStatus(ReceiveRequest request);
        
        // CODEGEN: Generating message contract since the operation SendMDN is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SendMDN", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SendMDNResponse")]
        string SendMDN(string ReturnAddress, string FromAddress, string MessageId, string Text, DispositionType disposition);
        
        // CODEGEN: Generating message contract since the operation SentMessageStatus is neither RPC nor document wrapped.
        /// <remarks/>
        [OperationContractAttribute(Action="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SentMessageStatus", ReplyAction="http://secureexchangesolutions.com/2012/SecureIntegrationServiceImap/v1/SecureIntegrati" +
            "onServiceImap/SentMessageStatusResponse")]
        SesMessageStatus[] SentMessageStatus(SesMessageStatus request);
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Sensitivity", Namespace="http://schemas.datacontract.org/2004/07/Ses.Core.Model")]
    public enum Sensitivity : int {
        
        /// <remarks/>
        [EnumMember()]
        None = 0,
        
        /// <remarks/>
        [EnumMember()]
        Normal = 1,
        
        /// <remarks/>
        [EnumMember()]
        Personal = 2,
        
        /// <remarks/>
        [EnumMember()]
        Private = 3,
        
        /// <remarks/>
        [EnumMember()]
        Confidential = 4,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="State", Namespace="http://schemas.datacontract.org/2004/07/Ses.Core.Model")]
    public enum State : int {
        
        /// <remarks/>
        [EnumMember()]
        Received = 0,
        
        /// <remarks/>
        [EnumMember()]
        Sending = 1,
        
        /// <remarks/>
        [EnumMember()]
        Sent = 2,
        
        /// <remarks/>
        [EnumMember()]
        MDNReceived = 3,
        
        /// <remarks/>
        [EnumMember()]
        Draft = 4,
        
        /// <remarks/>
        [EnumMember()]
        New = 5,
        
        /// <remarks/>
        [EnumMember()]
        Read = 6,
    }
}
