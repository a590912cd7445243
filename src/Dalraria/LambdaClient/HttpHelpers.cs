/*
 * Sends a signed request with its headers and body and returns the answer, logging its status.
 * When the environment variable AWS_ENDPOINT_URL is set, the request goes to that address instead
 * (scheme, host and port replaced, path kept) while the signed Host header is sent unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Dalraria.LambdaClient
{
	public static class HttpHelpers
	{
		private static readonly HttpClient client = new HttpClient();

		public static string InvokeHttpRequest(Uri endpointUri, string httpMethod, IDictionary<string, string> headers, string requestBody)
		{
			Uri target = endpointUri;
			string overrideUrl = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
			if (!string.IsNullOrEmpty(overrideUrl))
			{
				Uri address = new Uri(overrideUrl);
				target = new UriBuilder(endpointUri) { Scheme = address.Scheme, Host = address.Host, Port = address.Port }.Uri;
			}

			var request = new HttpRequestMessage(new HttpMethod(httpMethod), target);
			request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(requestBody));

			foreach (var header in headers)
			{
				if (header.Key.Equals("Host", StringComparison.OrdinalIgnoreCase))
				{
					request.Headers.Host = header.Value;
				}
				else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
				{
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}

			using (HttpResponseMessage response = client.SendAsync(request).Result)
			{
				string answer = response.Content.ReadAsStringAsync().Result;
				Debug.Log("HTTP " + (int)response.StatusCode + " " + response.StatusCode + ": " + answer);
				return answer;
			}
		}
	}
}
