/*
 * Client endpoint behavior that adds itself as a message inspector, so every request and reply on
 * the endpoint passes through it. Each outgoing request is written to the console, stripped of all
 * SOAP headers and written again. Requests with the support-service action also get an HTTP
 * Content-Type header. Replies have their SOAP headers cleared and are then written out.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System;


namespace Valsabex.Fmd
{
    internal class CustomMessageInspector : IEndpointBehavior, IClientMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Adding this same instance is what makes BeforeSendRequest and AfterReceiveReply run
            // on client calls. The other behavior hooks are empty.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // Headers are cleared before logging, so both the console and the caller see the reply
            // without them.
            reply.Headers.Clear();
            Console.WriteLine("received Response:");
            Console.WriteLine("{0}\r\n", reply);
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Only requests with exactly this action get the HTTP property and header below. All
            // others are just logged and stripped.
            bool isSupportService = request.Headers.Action == "ns:G482RequestMessage";
            HttpRequestMessageProperty httpRequestMessageProperty = null;

            if (isSupportService)
            {
                if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
                {
                    httpRequestMessageProperty = request.Properties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                    if (httpRequestMessageProperty == null)
                    {
                        httpRequestMessageProperty = new HttpRequestMessageProperty();
                        request.Properties.Add(HttpRequestMessageProperty.Name, httpRequestMessageProperty);
                    }
                }
                else
                {
                    httpRequestMessageProperty = new HttpRequestMessageProperty();
                    request.Properties.Add(HttpRequestMessageProperty.Name, httpRequestMessageProperty);
                }
            }

            Console.WriteLine("original Request:");
            Console.WriteLine("{0}\r\n", request);
            // Clearing comes after the first log so that both the original and the stripped
            // request are printed.
            request.Headers.Clear();
            if (isSupportService)
            {
                // Optionally do some something under HTTP here, for example add a custom HTTP header.
                httpRequestMessageProperty.Headers.Add("Content-Type", "application/soap+xml;charset=utf-8;method=SUPPORT-I7RequestType;action=\"urn:G482LoadTermsAndConditions\"");
            }
            Console.WriteLine("without Header Request:");
            Console.WriteLine("{0}\r\n", request);
            // Returning null means AfterReceiveReply always gets null as its correlation state.
            return null;
        }
    }
}
