/*
 * Holds the access key, secret key and region code that LambdaClient checks and signs with.
 */
using UnityEngine;

namespace Dalraria.LambdaClient
{
	public class AwsConfiguration
	{
		public string AwsAccessKey { get; set; }
		public string AwsSecretKey { get; set; }
		public string RegionCode { get; set; }
	}
}
