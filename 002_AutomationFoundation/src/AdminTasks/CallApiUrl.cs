/*
 * Sends one HTTP request built from the Url, QueryString, Method, Timeout and HttpHeaders fields,
 * and stores the response body in Output when the status is 200. Run blocks on CallToUrl, which
 * first probes the host with a plain TCP connect through IsDomainAlive and only then builds an
 * HttpClient. Each failure is logged through AddMessage and turned into one final exception naming
 * the URL: a dead host, an unsupported method, a non-200 status or any caught exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using System.Net;
using System.Net.Sockets;


namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.CallApiUrl", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    public class CallApiUrl : AutomationFoundation
    {
        public string QueryString;
        public string Url;
        public string Method;
        public int Timeout;
        public List<HttpHeader> HttpHeaders;
        public override void Run()
        {
            // Wait blocks the calling thread, and the final exception of CallToUrl reaches the
            // caller wrapped in an AggregateException.
            CallToUrl().Wait();
        }

        public async System.Threading.Tasks.Task CallToUrl()
        {
            // Each failure path clears this flag, so all of them end in the single exception
            // thrown after the try block.
            bool success = true;
            try
            {
                string host = new Uri(Url).Host;
                string query = new Uri(Url).Query;
                // First checks that a TCP connection to the URL's port opens within 60 seconds.
                if (IsDomainAlive(host, new Uri(Url).Port, 60))
                {
                    if (QueryString != null && QueryString.Trim().Length > 0)
                    {
                        Url += ((query != null && query.Length > 0) ? "&" : "?") + QueryString;
                    }
                    AddMessage("Call to " + Url + "");
                    var client = new HttpClient();
                    // Zero or a negative value keeps the HttpClient default timeout; an expired
                    // timeout raises an exception that the catch below logs.
                    if (Timeout > 0)
                    {
                        client.Timeout = TimeSpan.FromSeconds(Timeout);
                    }
                    if(HttpHeaders != null)
                    {
                        foreach (var header in HttpHeaders)
                        {
                            // Headers go on DefaultRequestHeaders, so content headers such as
                            // Content-Type make Add throw, and the call then fails through the
                            // catch.
                            client.DefaultRequestHeaders.Add(header.Name, header.Value);
                        }
                    }
                    
                    StringContent content = null;
                    HttpResponseMessage response;
                    // The match is case-sensitive: null, empty and GET send a GET, while a
                    // lowercase get reaches the default branch and fails.
                    switch (Method)
                    {
                        case "GET":
                        case "":
                        case null:
                            response = await client.GetAsync(Url);
                            break;
                        case "POST":
                            // POST, PUT and PATCH send the Input value as a UTF-8 JSON body; GET
                            // and DELETE send none.
                            content = new StringContent(Input, Encoding.UTF8, "application/json");
                            response = await client.PostAsync(Url, content);
                            break;
                        case "PUT":
                            content = new StringContent(Input, Encoding.UTF8, "application/json");
                            response = await client.PutAsync(Url, content);
                            break;
                        case "DELETE":
                            response = await client.DeleteAsync(Url);
                            break;
                        case "PATCH":
                            var request = new HttpRequestMessage
                            {
                                Method = new HttpMethod("PATCH"),
                                RequestUri = new Uri(Url),
                                Content = new StringContent(Input, Encoding.UTF8, "application/json")
                            };
                            response = await client.SendAsync(request);
                            break;
                        default:
                            throw new Exception("Method " + Method + " is not supported.");
                    }
                    string responseContent = await response.Content.ReadAsStringAsync();
                    AddMessage("StatusCode: " + response.StatusCode.ToString());
                    // Only exactly 200 counts as success. A 201 or 204, for example, is treated as
                    // a failure, and its body is logged rather than stored in Output.
                    if(response.StatusCode != HttpStatusCode.OK)
                    {
                        success = false;
                        AddMessage("Response: " + responseContent);
                    }
                    else
                    {
                        Output = responseContent;
                    }
                    response.Dispose();
                    client.Dispose();
                }
                else
                {
                    AddMessage("Domain " + host + " is not alive");
                    success = false;
                }
            }
            catch (Exception err)
            {
                AddMessage(err.Message);
                success = false;
            }
            if(!success)
            {
                throw new Exception("Call to " + Url + " failed.");
            }
        }
        /// <summary>
        /// Returns true only if the connection to the port completes within the timeout. A refused
        /// connection or a DNS failure returns false.
        /// </summary>
        private bool IsDomainAlive(string aDomain, int aPort, int aTimeoutSeconds)
        {
            try
            {
                using (TcpClient tcpclient = new TcpClient())
                {
                    // BeginConnect starts the connect, including name resolution, and WaitOne
                    // bounds the wait; on a timeout the method returns false without calling
                    // EndConnect.
                    var result = tcpclient.BeginConnect(aDomain, aPort, null, null);

                    if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(aTimeoutSeconds)))
                    {
                        return false;
                    }

                    // EndConnect rethrows a refused or failed connect, and the catch turns that
                    // into false.
                    tcpclient.EndConnect(result);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
