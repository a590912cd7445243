// `serve [port]` runs the Lambda stand-in server until stopped; with no arguments the example
// posts a contact message through LambdaClient to AWS_ENDPOINT_URL, or to a stand-in it starts itself.
using System;
using System.Text.Json;
using System.Threading;
using Dalraria.LambdaClient;
using StandIns.Lambda;

var server = new LambdaStandInServer();
if (args.Length > 0 && args[0] == "serve")
{
    server.Start(args.Length > 1 ? int.Parse(args[1]) : 0);
    Console.WriteLine("Lambda stand-in listening on " + server.Url);
    Thread.Sleep(Timeout.Infinite);
}

if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL") == null)
{
    server.Start(0);
    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", server.Url);
}

// The example key of AWS's documentation, not a real one.
var config = new AwsConfiguration { AwsAccessKey = "AKIDEXAMPLE", AwsSecretKey = "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY", RegionCode = "eu-west-1" };
var body = new TriggerLambdaRequestBody { ClientName = "Ada", ClientEmail = "ada@example.com", ClientMessage = "Hello from Lab Outbreak" };
new LambdaClient(config).PostMessage("Contact", JsonSerializer.Serialize(body));

try
{
    new LambdaClient(new AwsConfiguration { AwsAccessKey = "AKIDEXAMPLE", AwsSecretKey = "secret", RegionCode = "" });
}
catch (ArgumentException e)
{
    Console.WriteLine("Refused: " + e.Message);
}
