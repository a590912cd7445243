/*
 * Signs a request with AWS Signature Version 4 for the Authorization header. ComputeSignature adds
 * Host (the endpoint's host name) and X-Amz-Date (now) to the caller's headers, signs all of them
 * and returns the Authorization value; the caller sends the headers as they are then.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dalraria.LambdaClient
{
	public class AWS4SignerForAuthorizationHeader : AWS4SignerBase
	{
		public string ComputeSignature(IDictionary<string, string> headers, string queryParameters, string bodyHash, string awsAccessKey, string awsSecretKey)
		{
			string dateTimeStamp = DateTime.UtcNow.ToString(ISO8601BasicFormat, CultureInfo.InvariantCulture);
			headers.Add("X-Amz-Date", dateTimeStamp);
			headers.Add("Host", this.EndpointUri.Host);

			string dateStamp = dateTimeStamp.Substring(0, DateStringFormat.Length);
			string scope = dateStamp + "/" + this.Region + "/" + this.Service + "/" + Terminator;
			string canonicalRequest = this.CanonicalRequest(queryParameters, headers, bodyHash);
			string stringToSign = Scheme + "-" + Algorithm + "\n" + dateTimeStamp + "\n" + scope + "\n" + ToHexString(Hash(canonicalRequest), true);
			string signature = ToHexString(KeyedHash(this.DeriveSigningKey(awsSecretKey, dateStamp), stringToSign), true);

			return Scheme + "-" + Algorithm + " Credential=" + awsAccessKey + "/" + scope + ", SignedHeaders=" + SortedHeaderNames(headers) + ", Signature=" + signature;
		}
	}
}
