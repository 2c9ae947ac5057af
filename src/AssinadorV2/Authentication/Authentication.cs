using RestSharp;

namespace AssinadorPelvatiaSPV2.Authentication
{
    /// <summary>
    /// Login na API de assinatura.
    /// </summary>
    public static class Authentication
    {
        /// <summary>
        /// Endereço da API de assinatura: a variável de ambiente ASSINADOR_API_URL ou, sem ela, o
        /// endereço de produção.
        /// </summary>
        public static string BaseURL => Environment.GetEnvironmentVariable("ASSINADOR_API_URL") ?? "https://signing-api.example/";

        /// <summary>
        /// Devolve o token da API, ou "" quando ela recusa o usuário e a senha.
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
