/*
 * JSON-RPC 2.0 message shapes that DataContractJsonSerializer turns into request text and parses
 * replies into. Each request subclass carries its arguments in a field named parameters, which
 * EspfClientProcessor.Send renames to params after serializing. A reply fills either result or
 * error, and Send returns result when it is not null, otherwise error.message.
 */
namespace ClientRuntime.EspfRequest
{
    public class EspfRequest
    {
        public string jsonrpc;
        public string method;
        public string id;

        public EspfRequest()
        {
            // Set in the base constructor, so every derived request carries version 2.0 without
            // setting it itself.
            this.jsonrpc = "2.0";
        }
    }

    public class EspfPrint : EspfRequest
    {        
        public EspfParamsPrint parameters; 
    }
    
    public class EspfParamsPrint
    {
        public string session;
        public string face;
        public string panel;
        public string data;
        public string device;
    }
   
    public class EspfError
    {
        public int code;
        public string message;
    }

    public class EspfResponse
    {
        public string jsonrpc;
        /// <summary>
        /// Read by Send as a plain string, so the reply's result must be a JSON string value to
        /// deserialize.
        /// </summary>
        public string result;
        public EspfError error;
        public string id;

        public EspfResponse()
        {
            this.jsonrpc = "2.0";
        }
    }

    public class EspfSetting : EspfRequest
    {        
        public EspfParamsSetting parameters; 
    }

    public class EspfParamsSetting
    {
        public string session;
        public string format;
        public string data;
        public string device;
    }

    public class EspfSupervision : EspfRequest
    {
        public EspfParamsSupervision parameters; 
    }

    public class EspfParamsSupervision
    {
        public string level;
        public string action;
        public string device;
    }

    public class EspfCmd : EspfRequest
    {
        public EspfParamsCmd parameters;
    }

    public class EspfParamsCmd
    {
        public string command;
        public string timeout;
        public string device;
    }

    public class EspfEcho : EspfRequest
    {
        public EspfParamsEcho parameters;
    }

    public class EspfParamsEcho
    {
        public string data;
    }
   
}
