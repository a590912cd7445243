/*
 * Groups a sender's name, email and message into one value-type request body.
 */
namespace Dalraria.LambdaClient
{
    public struct TriggerLambdaRequestBody
    {
        public string ClientName { get; set; }
        public string ClientEmail { get; set; }
        public string ClientMessage { get; set; }
    }
}
