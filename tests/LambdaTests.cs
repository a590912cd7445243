using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Dalraria.LambdaClient;
using StandIns.Lambda;
using UnityEngine;
using Xunit;

public class LambdaTests
{
    private const string Key = "AKIDEXAMPLE", Secret = "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY";

    [Fact]
    public void PostMessageIsAcceptedByTheLambdaEndpoint()
    {
        var config = new AwsConfiguration { AwsAccessKey = Key, AwsSecretKey = Secret, RegionCode = "eu-west-1" };
        var body = JsonSerializer.Serialize(new TriggerLambdaRequestBody { ClientName = "Ada", ClientEmail = "ada@example.com", ClientMessage = "Hello" });

        Assert.Equal("HTTP 200 OK: " + body, Post(() => new LambdaClient(config).PostMessage("Contact", body)));
    }

    [Theory]
    [InlineData("", Secret, "eu-west-1", "Invalid AwsAccessKey")]
    [InlineData(Key, "", "eu-west-1", "Invalid AwsSecretKey")]
    [InlineData(Key, Secret, "", "Invalid RegionCode")]
    public void LambdaClientRefusesAnEmptyKeyOrRegion(string key, string secret, string region, string message)
    {
        var config = new AwsConfiguration { AwsAccessKey = key, AwsSecretKey = secret, RegionCode = region };
        Assert.Equal(message, Assert.Throws<ArgumentException>(() => new LambdaClient(config)).Message);
    }

    [Fact]
    public void SignerMatchesAwsGetVanillaTestVector()
    {
        var signer = new AWS4SignerForAuthorizationHeader { EndpointUri = new Uri("https://example.amazonaws.com/"), HttpMethod = "GET", Service = "service", Region = "us-east-1" };
        var headers = new Dictionary<string, string> { { "X-Amz-Date", "20150830T123600Z" } };

        Assert.Equal("AWS4-HMAC-SHA256 Credential=AKIDEXAMPLE/20150830/us-east-1/service/aws4_request, SignedHeaders=host;x-amz-date, "
            + "Signature=5fa00fa31553b73ebf1942676e86291e8372ff2a2260956d9b8aae1d763fbf31",
            signer.ComputeSignature(headers, "", "e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", Key, Secret));
    }

    // Runs the call against the stand-in endpoint; returns the status line it logged.
    private static string Post(Action call)
    {
        var server = new LambdaStandInServer();
        server.Start(0);
        var saved = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", server.Url);
        try
        {
            call();
            return EngineHost.Log.Last();
        }
        finally
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", saved);
            server.Stop();
        }
    }
}
