using RestSharp;

namespace AssinadorPelvatiaSPV2.Authentication
{
    /// <summary>
    /// Login to the signing web API.
    /// </summary>
    public static class Authentication
    {
        /// <summary>
        /// The signing API's address: the environment variable ASSINADOR_API_URL or, without it, the
        /// production address.
        /// </summary>
        public static string BaseURL => Environment.GetEnvironmentVariable("ASSINADOR_API_URL") ?? "https://signing-api.example/";

        /// <summary>
        /// Returns the API's token, or "" when it refuses the user and password.
        /// </summary>
        public static string Auth(string user, string password)
        {
            using var client = new RestClient(BaseURL);
            var request = new RestRequest("api/Auth/Login", Method.Post).AddJsonBody(new { User = user, Password = password });
            var response = client.Execute(request);
            return response.IsSuccessful ? response.Content : "";
        }
    }
}
