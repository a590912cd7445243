/*
 * Posts messages through LambdaClient to a local LambdaStandInServer, passing the server's address
 * through AWS_ENDPOINT_URL and reading the HTTP status line the client logs. The tests cover
 * acceptance, refusal of a wrong secret, and constructor checks on empty settings. Post starts and
 * stops the server around each call and restores the environment variable.
 */
using System;
using System.Linq;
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
        // Written out, not serialized: the ë stays one character of two UTF-8 bytes.
        var body = "{\"ClientName\":\"Zoë\",\"ClientEmail\":\"zoe@example.com\",\"ClientMessage\":\"Hello\"}";

        // The accepted response echoes the body after the status.
        Assert.Equal("HTTP 200 OK: " + body, Post(() => new LambdaClient(config).PostMessage("Contact", body)));
    }

    [Fact]
    public void PostMessageWithAWrongSecretKeyIsForbidden()
    {
        // Key and region stay valid, so only the signature made with the wrong secret can cause
        // the 403.
        var config = new AwsConfiguration { AwsAccessKey = Key, AwsSecretKey = "not" + Secret, RegionCode = "eu-west-1" };

        Assert.StartsWith("HTTP 403 Forbidden: ", Post(() => new LambdaClient(config).PostMessage("Contact", "{}")));
    }

    [Theory]
    [InlineData("", Secret, "eu-west-1", "Invalid AwsAccessKey")]
    [InlineData(Key, "", "eu-west-1", "Invalid AwsSecretKey")]
    [InlineData(Key, Secret, "", "Invalid RegionCode")]
    public void LambdaClientRefusesAnEmptyKeyOrRegion(string key, string secret, string region, string message)
    {
        var config = new AwsConfiguration { AwsAccessKey = key, AwsSecretKey = secret, RegionCode = region };
        // Each row empties one setting, and the message names that setting.
        Assert.Equal(message, Assert.Throws<ArgumentException>(() => new LambdaClient(config)).Message);
    }

    // Runs the call against the stand-in endpoint; returns the status line it logged.
    private static string Post(Action call)
    {
        var server = new LambdaStandInServer();
        server.Start(0);
        // The earlier value is put back in finally, so later tests see the environment as it was
        // even if the call throws.
        var saved = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", server.Url);
        try
        {
            call();
            // The status is taken from the last log line, so anything logged after the response
            // would change the result.
            return EngineHost.Log.Last();
        }
        finally
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", saved);
            server.Stop();
        }
    }
}
