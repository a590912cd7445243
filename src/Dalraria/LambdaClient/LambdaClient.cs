/*
 * Sends a JSON body to a named Lambda function as a signed HTTP POST. The constructor rejects a
 * null configuration or any empty key or region, so PostMessage can rely on all three being set.
 * PostMessage hashes the body, builds the headers, signs them, then adds the signature and hands
 * everything to HttpHelpers.
 */
using System;
using UnityEngine;

namespace Dalraria.LambdaClient
{
	public class LambdaClient
	{
		private AwsConfiguration config;

		public LambdaClient(AwsConfiguration config)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}

			if (config.AwsAccessKey == null || config.AwsAccessKey == string.Empty)
			{
				throw new ArgumentException("Invalid AwsAccessKey");
			}

			if (config.AwsSecretKey == null || config.AwsSecretKey == string.Empty)
			{
				throw new ArgumentException("Invalid AwsSecretKey");
			}

			if (config.RegionCode == null || config.RegionCode == string.Empty)
			{
				throw new ArgumentException("Invalid RegionCode");
			}

			this.config = config;
		}

		public void PostMessage(string lambdaFunctionName, string jsonContents)
		{
			// The region fills the host and the function name fills the path, so region
			// "eu-west-1" and function "Contact" give host lambda.eu-west-1.amazonaws.com and a
			// path ending in /functions/Contact/invocations.
			string endpoint = string.Format("https://lambda.{1}.amazonaws.com/2015-03-31/functions/{0}/invocations", lambdaFunctionName, config.RegionCode);
			Uri uri = new Uri(endpoint);
			byte[] contentHashBytes = AWS4SignerBase.CanonicalRequestHashAlgorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(jsonContents));
			string bodyHash = AWS4SignerBase.ToHexString(contentHashBytes, true);

			//add all headers BEFORE signing is totally completed
			var headers = new System.Collections.Generic.Dictionary<string, string>();
			headers.Add("X-Amz-Content-SHA256", bodyHash);
			headers.Add("content-length", System.Text.Encoding.UTF8.GetByteCount(jsonContents).ToString());
			headers.Add("content-type", "application/json");

			// first make the signature
			AWS4SignerForAuthorizationHeader signer = new AWS4SignerForAuthorizationHeader
			{
				EndpointUri = uri,
				HttpMethod = "POST",
				Service = "lambda",
				Region = config.RegionCode
			};

			// The headers gathered so far are the ones the signature covers, so any header added
			// before this line must be sent unchanged.
			var authorization = signer.ComputeSignature(headers, string.Empty, bodyHash, config.AwsAccessKey, config.AwsSecretKey);
			// Authorization is added only after signing because it carries the signature itself.
			headers.Add("Authorization", authorization);

			// make the call to Lambda.
			HttpHelpers.InvokeHttpRequest(uri, "POST", headers, jsonContents);
		}
	}
}
