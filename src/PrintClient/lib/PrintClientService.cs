/*
 * Asks a remote JSON service whether a user exists. The constructor takes the endpoint from
 * PrintConfig. IsUserExisted posts the credentials as JSON to that endpoint plus "/IsUserExisted"
 * and deserializes the reply into a UserExistedResult. Any failure is logged and returned as a
 * result with Status Fail and the exception message, rather than being thrown.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using log4net;
using WindowEnvironment;

namespace PrintClient.lib
{
    public class PrintClientService
    {
        public virtual String ServiceEndPoint { get; private set; }

        private ILog logger = LogManager.GetLogger(typeof(PrintClientService));

        public PrintClientService(String endpoint)
        {
            PrintConfig config = new PrintConfig();
            ServiceEndPoint = config.PrintClientServiceEndPoint(endpoint);
        }

        private string baseLocation;

        public virtual UserExistedResult IsUserExisted(String username, String password)
        {
            try
            {
                var url = ServiceEndPoint + "/IsUserExisted";
                logger.Debug("remote service location: " + url);
                var httpWebRequest = WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                var dataStream = httpWebRequest.GetRequestStream();
                // Disposing the writer also closes the request stream, which has to happen before
                // GetResponse sends the request.
                using (var streamWriter = new StreamWriter(dataStream))
                {
                    string jsonString = JsonConvert.SerializeObject(new { Username = username, Password = password });
                    streamWriter.Write(jsonString);
                }
                // Error HTTP statuses make GetResponse throw WebException, so they land in the
                // catch below.
                var webResponse = httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    var responseBody = streamReader.ReadToEnd();                
                    return JsonConvert.DeserializeObject<UserExistedResult>(responseBody);
                }
            }
            catch (System.Exception ex)
            {
                logger.Error(ex.Message, ex);
                return new UserExistedResult() { Status = UserExistedResult.ServiceStatus.Fail, Message = ex.Message };
            }
        }

        
    }
}
